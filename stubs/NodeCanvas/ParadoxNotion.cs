// Stand-in for ParadoxNotion (NodeCanvas' shared core): type conversion, reflection helpers, design attributes and serialized member infos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ParadoxNotion
{
    public static class TypeConverter
    {
        public delegate Func<object, object> CustomConverter(Type sourceType, Type targetType);
        static readonly List<CustomConverter> customConverters = new List<CustomConverter>();

        public static void AddConverter(CustomConverter converter) => customConverters.Add(converter);

        public static Func<object, object> Get(Type from, Type to)
        {
            if (to.IsAssignableFrom(from)) return v => v;
            foreach (var c in customConverters)
                if (c(from, to) is Func<object, object> f) return f;
            if (to.IsEnum) return v => v is string s ? Enum.Parse(to, s) : Enum.ToObject(to, v);
            if (typeof(IConvertible).IsAssignableFrom(from) && typeof(IConvertible).IsAssignableFrom(to)) return v => System.Convert.ChangeType(v, to, CultureInfo.InvariantCulture);
            if (to == typeof(string)) return v => v.ToString();
            if (from == typeof(string) && typeof(Object).IsAssignableFrom(to)) return v => Resources.Load((string)v, to);
            if (to == typeof(GameObject) && typeof(Component).IsAssignableFrom(from)) return v => ((Component)v).gameObject;
            if (typeof(Component).IsAssignableFrom(to) && (from == typeof(GameObject) || typeof(Component).IsAssignableFrom(from)))
                return v => (v as GameObject ?? ((Component)v).gameObject).GetComponent(to);
            return null;
        }

        public static object Convert(object value, Type to) => value == null ? null : Get(value.GetType(), to)?.Invoke(value);

        public static T Convert<T>(object value) => value is T t ? t : Convert(value, typeof(T)) is T c ? c : default;
    }

    public static class ReflectionTools
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        public static FieldInfo RTGetField(this Type type, string name) => type.GetField(name, All);
        public static Type RTReflectedOrDeclaredType(this MemberInfo member) => member.ReflectedType ?? member.DeclaringType;
        /// <summary>
        /// Non-generic types keep their CLR names here, so int shows as Int32. ParadoxNotion's
        /// FriendlyName shows C# aliases such as int and float.
        /// </summary>
        public static string FriendlyName(this Type type) => !type.IsGenericType ? type.Name
            : type.Name.Substring(0, type.Name.IndexOf('`')) + "<" + string.Join(", ", type.GetGenericArguments().Select(FriendlyName)) + ">";
        public static object[] SingleTempArgsArray(this MethodBase method, object arg) => new[] { arg };
        internal static MethodInfo[] RTGetMethods(this Type type, string name) => type.GetMethods(All).Where(m => m.Name == name).ToArray();
    }

    public static class StringUtils
    {
        public static string FormatError(this string text) => $"<color=#ff6457>* {text} *</color>";
    }
}

namespace ParadoxNotion.Design
{
    [AttributeUsage(AttributeTargets.Class)] public sealed class CategoryAttribute : Attribute { public readonly string category; public CategoryAttribute(string category) { this.category = category; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DescriptionAttribute : Attribute { public readonly string description; public DescriptionAttribute(string description) { this.description = description; } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NameAttribute : Attribute
    {
        public readonly string name;
        public readonly int priority;
        public NameAttribute(string name, int priority = 0) { this.name = name; this.priority = priority; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class BlackboardOnlyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RequiredFieldAttribute : Attribute { }
}

namespace ParadoxNotion.Serialization
{
    public interface ISerializedReflectedInfo { }

    // A field stored as its declaring type's name and the field name (JSON: {"type": "GlobalRef", "name": "someField"}).
    [Serializable]
    public class SerializedFieldInfo : ISerializedReflectedInfo
    {
        [SerializeField] string type, name;
        [NonSerialized] FieldInfo info;
        [NonSerialized] bool resolved;

        public SerializedFieldInfo() { }
        public SerializedFieldInfo(FieldInfo field)
        {
            info = field;
            resolved = true;
            if (field != null) { type = field.DeclaringType.FullName; name = field.Name; }
        }

        public static explicit operator FieldInfo(SerializedFieldInfo s)
        {
            if (s == null) return null;
            if (!s.resolved) { s.resolved = true; s.info = Resources.ResolveType(s.type)?.RTGetField(s.name); }
            return s.info;
        }

        public string AsString() => $"{type}.{name}";
    }

    // A method stored as type, name and parameter type names; a method found only by name counts as changed.
    [Serializable]
    public class SerializedMethodInfo : ISerializedReflectedInfo
    {
        [SerializeField] string type, name;
        [SerializeField] string[] parameters;
        [NonSerialized] MethodInfo info;
        [NonSerialized] bool resolved, changed;

        public SerializedMethodInfo() { }
        public SerializedMethodInfo(MethodInfo method)
        {
            info = method;
            resolved = true;
            if (method != null) { type = method.DeclaringType.FullName; name = method.Name; parameters = method.GetParameters().Select(p => p.ParameterType.FullName).ToArray(); }
        }

        public static explicit operator MethodInfo(SerializedMethodInfo s)
        {
            if (s == null) return null;
            if (!s.resolved)
            {
                s.resolved = true;
                var candidates = Resources.ResolveType(s.type)?.RTGetMethods(s.name) ?? new MethodInfo[0];
                s.info = candidates.FirstOrDefault(m => s.parameters != null && m.GetParameters().Select(p => p.ParameterType.FullName).SequenceEqual(s.parameters));
                if (s.info == null && candidates.Length > 0) { s.info = candidates[0]; s.changed = true; }
            }
            return s.info;
        }

        public bool HasChanged() { _ = (MethodInfo)this; return changed; }
        public string AsString() => $"{type}.{name}({string.Join(", ", parameters ?? new string[0])})";
    }
}

namespace ParadoxNotion.Serialization.FullSerializer
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class fsMigrateVersionsAttribute : Attribute { public readonly Type[] previousTypes; public fsMigrateVersionsAttribute(params Type[] previousTypes) { this.previousTypes = previousTypes; } }
    public interface IMigratable<T> { void Migrate(T model); }
}
