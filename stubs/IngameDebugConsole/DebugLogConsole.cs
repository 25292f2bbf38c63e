// Stand-in for In-game Debug Console (IngameDebugConsole): [ConsoleMethod] commands found by reflection, parsed and run from a command line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using IngameDebugConsole.Extensions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace IngameDebugConsole
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ConsoleMethodAttribute : Attribute
    {
        public string Command { get; }
        public string Description { get; }

        /// <summary>
        /// The library's attribute also accepts parameter names after the description. This
        /// constructor takes only the two strings.
        /// </summary>
        public ConsoleMethodAttribute(string command, string description)
        {
            Command = command;
            Description = description;
        }
    }

    public delegate bool ParseFunction(string input, out object output);

    public static class DebugLogConsole
    {
        static List<(string name, MethodInfo method)> commands;
        static readonly Dictionary<Type, ParseFunction> parsers = new();

        public static void AddCustomParameterType(Type type, ParseFunction parseFunction) => parsers[type] = parseFunction;

        // Scans the loaded assemblies once, on first use; assemblies loaded later are scanned as they load.
        static List<(string name, MethodInfo method)> Commands
        {
            get
            {
                if (commands != null) return commands;
                commands = new();
                AppDomain.CurrentDomain.AssemblyLoad += (_, e) => Scan(e.LoadedAssembly);
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) Scan(assembly);
                return commands;
            }
        }

        static void Scan(Assembly assembly)
        {
            if (assembly.IsDynamic || assembly.FullName.StartsWith("System") || assembly.FullName.StartsWith("Microsoft")) return;
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (Type type in types)
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    foreach (ConsoleMethodAttribute attribute in method.GetCustomAttributes<ConsoleMethodAttribute>())
                        commands.Add((attribute.Command, method));
        }

        // Runs a command line such as `Move Bob "Door 1" 1.5 (0, 2)` and returns what the invoked method returned.
        public static object ExecuteCommand(string command)
        {
            // The library's ExecuteCommand returns nothing. This one returns null when the line is
            // empty, no command matches, no overload parses or the call throws.
            List<string> tokens = command.SplitArguments();
            if (tokens.Count == 0) return null;
            var candidates = Commands.Where(c => string.Equals(c.name, tokens[0], StringComparison.OrdinalIgnoreCase)).Select(c => c.method).ToList();
            if (candidates.Count == 0)
            {
                Debug.LogWarning("Can't find command: " + tokens[0]);
                return null;
            }
            int count = tokens.Count - 1;
            foreach (MethodInfo method in candidates.OrderBy(m => m.GetParameters().Length != count))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (count > parameters.Length || count < parameters.Count(p => !p.IsOptional)) continue;
                object[] args = new object[parameters.Length];
                bool parsed = true;
                for (int i = 0; i < parameters.Length && parsed; i++)
                {
                    if (i < count) parsed = TryParse(tokens[i + 1], parameters[i].ParameterType, out args[i]);
                    else args[i] = parameters[i].DefaultValue;
                }
                if (!parsed) continue;
                object result;
                try { result = method.Invoke(null, args); }
                catch (TargetInvocationException e)
                {
                    Debug.LogError($"Command {command} failed: {e.InnerException}");
                    return null;
                }
                if (method.ReturnType != typeof(void)) Debug.Log($"{tokens[0]} returned {result}");
                return result;
            }
            Debug.LogWarning($"Command {tokens[0]} has no overload taking the {count} argument(s) given: {command}");
            return null;
        }

        static bool TryParse(string input, Type type, out object output)
        {
            output = null;
            if (parsers.TryGetValue(type, out ParseFunction parse)) return parse(input, out output);
            if (type == typeof(string)) output = input;
            else if (type == typeof(bool))
            {
                string s = input.ToLowerInvariant();
                if (s != "true" && s != "false" && s != "1" && s != "0") return false;
                output = s == "true" || s == "1";
            }
            else if (type.IsEnum)
                return Enum.TryParse(type, input, true, out output);
            else if (type.IsPrimitive || type == typeof(decimal))
            {
                try { output = Convert.ChangeType(input, type, CultureInfo.InvariantCulture); }
                catch (Exception e) when (e is FormatException || e is OverflowException) { return false; }
            }
            else if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4))
            {
                float[] v = new float[4];
                string[] parts = input.Trim('(', ')', '[', ']', '{', '}').Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int size = type == typeof(Vector2) ? 2 : type == typeof(Vector3) ? 3 : 4;
                if (parts.Length == 0 || parts.Length > size) return false;
                for (int i = 0; i < parts.Length; i++)
                    if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
                output = size == 2 ? new Vector2(v[0], v[1]) : size == 3 ? (object)new Vector3(v[0], v[1], v[2]) : new Vector4(v[0], v[1], v[2], v[3]);
            }
            else if (typeof(Object).IsAssignableFrom(type))
                output = input == "null" ? null : FindObject(type, input);
            else return false;
            return true;
        }

        // Finds a scene object by name: an active GameObject first, then any object of the type, inactive ones included.
        public static object FindObject(Type type, string name)
        {
            // The library resolves GameObject and component arguments with GameObject.Find alone,
            // so only active objects match. This search also falls back to inactive ones.
            GameObject active = GameObject.Find(name);
            if (active != null && type == typeof(GameObject)) return active;
            if (active != null && active.GetComponent(type) is Component component) return component;
            Type searched = type == typeof(GameObject) ? typeof(Transform) : type;
            Object found = Object.FindObjectsOfType(searched, true).FirstOrDefault(o => o.name == name);
            return type == typeof(GameObject) ? (found as Component)?.gameObject : found;
        }
    }
}
