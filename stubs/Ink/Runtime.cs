// Stand-in for the ink runtime's content model (Ink.Runtime): the container tree loaded from compiled ink JSON.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Ink
{
    public enum ErrorType { Warning, Error }
}

namespace Ink.Runtime
{
    public class Object
    {
        internal Container parent;

        /// <summary>
        /// Every command, native function, divert, variable read or write and choice point loads
        /// here as one generic Op, named by its JSON string or first key; the ink runtime builds
        /// distinct classes for these, such as ControlCommand, NativeFunctionCall, Divert and
        /// ChoicePoint.
        /// </summary>
        internal static Object Load(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Array:
                    var a = (JArray)t;
                    var c = new Container();
                    for (int i = 0; i < a.Count - 1; i++)
                    {
                        var o = Load(a[i]);
                        o.parent = c;
                        c.content.Add(o);
                        if (o is Container k && k.name != null) c.named[k.name] = k;
                    }
                    if (a.Last is JObject d)
                        foreach (var p in d.Properties())
                        {
                            if (p.Name == "#f") c.flags = (int)p.Value;
                            else if (p.Name == "#n") c.name = (string)p.Value;
                            else
                            {
                                var k = (Container)Load(p.Value);
                                k.parent = c;
                                k.name = p.Name;
                                c.named[p.Name] = k;
                            }
                        }
                    return c;
                case JTokenType.String:
                    var s = (string)t;
                    if (s == "\n") return new Value { value = s };
                    return s.StartsWith("^") ? new Value { value = s.Substring(1) } : new Op { kind = s };
                case JTokenType.Integer: return new Value { value = (int)t };
                case JTokenType.Float: return new Value { value = (float)t };
                case JTokenType.Boolean: return new Value { value = (bool)t };
                case JTokenType.Null: return new Op { kind = "void" };
            }
            var j = (JObject)t;
            var f = j.Properties().First();
            if (f.Name == "^->") return new Value { value = new Path((string)f.Value) };
            return new Op
            {
                kind = f.Name == "#" ? "tag" : f.Name,
                argument = f.Value.Type == JTokenType.String ? (string)f.Value : null,
                flags = (int?)j["flg"] ?? 0,
                targetInVariable = (bool?)j["var"] ?? false,
                conditional = (bool?)j["c"] ?? false
            };
        }
    }

    /// <summary>
    /// One Value holds any raw object in this stub, where the ink runtime uses typed subclasses
    /// such as IntValue, FloatValue and StringValue.
    /// </summary>
    public class Value : Object
    {
        internal object value;
        public override string ToString() => value?.ToString() ?? "";
    }

    // Every other content object (commands, diverts, choice points, variable reads/writes, native functions).
    internal class Op : Object
    {
        internal string kind, argument;
        internal int flags;
        internal bool targetInVariable, conditional;
        public override string ToString() => argument == null ? kind : kind + " " + argument;
    }

    public class Container : Object
    {
        public List<Object> content = new List<Object>();
        public string name;
        internal Dictionary<string, Object> named = new Dictionary<string, Object>();
        internal int flags;

        public Dictionary<string, Object> namedOnlyContent
        {
            get
            {
                var d = named.Where(p => !content.Contains(p.Value)).ToDictionary(p => p.Key, p => p.Value);
                return d.Count > 0 ? d : null;
            }
        }

        public Path path
        {
            get
            {
                var parts = new List<string>();
                for (var c = this; c.parent != null; c = c.parent)
                    parts.Insert(0, c.name != null && c.parent.named.ContainsKey(c.name) ? c.name : c.parent.content.IndexOf(c).ToString());
                return new Path(string.Join(".", parts));
            }
        }
    }

    public class Path
    {
        internal readonly string[] parts;
        internal readonly bool relative;
        readonly string text;

        public Path(string s)
        {
            text = s;
            relative = s.StartsWith(".");
            parts = s.Split('.', System.StringSplitOptions.RemoveEmptyEntries);
        }

        public override string ToString() => text;
    }

    public struct Pointer
    {
        /// <summary>
        /// Only the container is kept here; the ink runtime's Pointer also carries an index within
        /// it.
        /// </summary>
        public Container container;
    }

    public class StoryState
    {
        public Pointer previousPointer;
    }

    public struct SearchResult
    {
        public Object correctObj;
    }

    public class Choice
    {
        public string text;
        public List<string> tags;
        internal Container target;
    }
}
