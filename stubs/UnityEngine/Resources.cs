// Stand-in for UnityEngine.Resources: assets are JSON/text files under Resources/ (copied next to the game) or prefabs the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string textField;
        readonly byte[] bytesField;
        public TextAsset() : this("") { }
        public TextAsset(string text) { textField = text; bytesField = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { bytesField = bytes; textField = System.Text.Encoding.UTF8.GetString(bytes); }
        public string text => textField;
        public override string ToString() => text;
    }

    public static class Resources
    {
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// Registers an object built in code (a prefab template) under a Resources path, as an asset.
        public static void Register(string path, Object obj)
        {
            if (obj is GameObject go) MarkAsset(go);
            obj.name ??= Path.GetFileName(path);
            registered[Norm(path)] = obj;
        }

        static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            go.activeSelfField = true;
            EngineLoop.gameObjects.Remove(go);
            foreach (var t in go.transform.children) RemoveTree(t.gameObject);
        }
        static void RemoveTree(GameObject go) { EngineLoop.gameObjects.Remove(go); foreach (var t in go.transform.children) RemoveTree(t.gameObject); }

        /// Forgets every loaded asset, so the next load reads the files again (tests start from fresh data); a forgotten
        /// asset compares null, as an unloaded one does, so singletons that hold one load it again.
        public static void ClearCache()
        {
            foreach (var asset in cache.Values) asset.destroyed = true;
            foreach (var so in ScriptableObject.live) so.destroyed = true;
            cache.Clear();
            ScriptableObject.live.Clear();
        }

        static string Norm(string path) => path.Replace('\\', '/').Trim('/');

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            path = Norm(path);
            // Whatever is registered or cached first for a path answers every later load of it, so
            // a path first loaded as a TextAsset gives null when asked as a ScriptableObject;
            // Unity picks the asset at that path that matches the requested type.
            if (registered.TryGetValue(path, out var reg) || cache.TryGetValue(path, out reg)) return Fit(reg, type);
            // Sprites, textures, materials, audio clips, fonts and shaders are never read from
            // disk: an empty object named after the path is made even when no file exists, where
            // Unity returns null for a missing asset.
            if (IsPlaceholder(type))
            {
                // One placeholder a path and type, as Unity gives the same asset on every load.
                if (cache.TryGetValue(path + "|" + type.Name, out var made)) return made;
                var p = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
                p.name = Path.GetFileName(path);
                cache[path + "|" + type.Name] = p;
                return p;
            }
            var file = FindFile(path, type);
            if (file == null) return null;
            Object asset;
            if (type == typeof(TextAsset) || type.IsAssignableFrom(typeof(TextAsset)) && (!file.EndsWith(".json") || ReadType(file) == null))
                asset = new TextAsset(File.ReadAllBytes(file));
            else
            {
                var json = JObject.Parse(File.ReadAllText(file));
                var concrete = ReadType(file) ?? type;
                // Only ScriptableObjects are built from JSON, so a prefab that was not registered
                // loads as null; Unity loads GameObject prefabs straight from the Resources
                // folder.
                if (!typeof(ScriptableObject).IsAssignableFrom(concrete) || concrete.IsAbstract) return null;
                var so = ScriptableObject.CreateRaw(concrete);
                so.name = Path.GetFileName(path);
                cache[path] = so;
                Populate(so, json);
                so.SendAwake();
                return Fit(so, type);
            }
            asset.name = Path.GetFileName(path);
            cache[path] = asset;
            return Fit(asset, type);
        }

        static bool IsPlaceholder(Type t) => t != typeof(Object) && (typeof(Sprite).IsAssignableFrom(t) || typeof(Texture).IsAssignableFrom(t) || typeof(Material).IsAssignableFrom(t)
            || typeof(AudioClip).IsAssignableFrom(t) || typeof(Font).IsAssignableFrom(t) || typeof(Shader).IsAssignableFrom(t));

        static Object Fit(Object o, Type type)
        {
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        static string FindFile(string path, Type type)
        {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(path);
            var files = Directory.GetFiles(dir).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)).ToList();
            if (files.Count == 0) files = Directory.GetFiles(dir).Where(f => string.Equals(Path.GetFileName(f).Split('.')[0], name, StringComparison.OrdinalIgnoreCase)).ToList();
            if (type == typeof(TextAsset)) return files.FirstOrDefault(f => !f.EndsWith(".meta"));
            return files.FirstOrDefault(f => f.EndsWith(".json")) ?? files.FirstOrDefault();
        }

        static Type ReadType(string file)
        {
            try { return ResolveType((string)JObject.Parse(File.ReadAllText(file))["$type"]); }
            catch (JsonException) { return null; }
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            path = Norm(path);
            var result = new List<Object>();
            var dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                    var assetPath = rel.Substring(0, rel.IndexOf('.', rel.LastIndexOf('/') + 1) is int i && i > 0 ? i : rel.Length);
                    if (type != typeof(TextAsset) && f.EndsWith(".json") && !(ReadType(f) is Type t && type.IsAssignableFrom(t))) continue;
                    // Apart from TextAsset requests, only JSON files are considered, so LoadAll of
                    // sprites or textures finds only registered objects, while Unity returns every
                    // asset of that type in the folder.
                    if (type != typeof(TextAsset) && !f.EndsWith(".json")) continue;
                    var o = Load(assetPath, type);
                    if (o != null && !result.Contains(o)) result.Add(o);
                }
            foreach (var pair in registered)
                if ((path.Length == 0 || pair.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)) && Fit(pair.Value, type) is Object o && !result.Contains(o)) result.Add(o);
            return result.ToArray();
        }

        // ---- JSON filling, as the editor's serializer would -------------------------------------------

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        internal static Type ResolveType(string name)
        {
            if (name == null) return null;
            if (typeCache.TryGetValue(name, out var t)) return t;
            var plain = name.Split(',')[0].Trim();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = asm.GetType(plain, false);
                if (t != null) break;
            }
            if (t == null)
                t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                    .FirstOrDefault(x => x.Name == plain || x.FullName == plain || x.FullName?.Replace('+', '.') == plain);
            typeCache[name] = t;
            return t;
        }

        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new ShortNameBinder(),
            MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new UnityObjectConverter(), new ColorConverter() },
        };

        /// Fills an object's serialized fields from JSON, resolving asset references by path.
        public static void Populate(object target, JObject json)
        {
            json.Remove("$type");
            JsonSerializer.Create(Settings).Populate(json.CreateReader(), target);
        }

        sealed class ShortNameBinder : ISerializationBinder
        {
            public Type BindToType(string assemblyName, string typeName) => ResolveType(typeName) ?? throw new JsonSerializationException("Unknown type " + typeName);
            public void BindToName(Type t, out string assemblyName, out string typeName) { assemblyName = null; typeName = t.FullName; }
        }

        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                if (objectType.IsPrimitive || objectType == typeof(string) || typeof(System.Collections.IEnumerable).IsAssignableFrom(objectType)) return base.GetSerializableMembers(objectType);
                var list = new List<MemberInfo>();
                var types = new List<Type>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType) types.Insert(0, t);
                foreach (var t in types)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Cloner.IsSerialized(f) || f.Name.EndsWith("k__BackingField")) list.Add(f);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                if (member.Name.StartsWith("<") && member.Name.Contains(">k__BackingField")) p.PropertyName = member.Name.Substring(1, member.Name.IndexOf('>') - 1);
                p.Readable = p.Writable = true;
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface) c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                return c;
            }
        }

        sealed class UnityObjectConverter : JsonConverter
        {
            // Also interface fields (Odin/[SerializeReference]): a path string is an asset, an object is built from its "$type".
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t) || t.IsInterface && !typeof(System.Collections.IEnumerable).IsAssignableFrom(t);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => throw new NotSupportedException();
            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                if (reader.TokenType == JsonToken.String)
                {
                    var path = (string)reader.Value;
                    var o = Load(path, t.IsInterface ? typeof(Object) : t);
                    if (o == null || !t.IsInstanceOfType(o)) Debug.LogWarning($"Resources: missing asset '{path}' for {t.Name}");
                    return t.IsInstanceOfType(o) ? o : null;
                }
                var json = JObject.Load(reader);
                var concrete = ResolveType((string)json["$type"]) ?? t;
                if (!typeof(Object).IsAssignableFrom(concrete)) { json.Remove("$type"); return json.ToObject(concrete, s); }
                var so = ScriptableObject.CreateRaw(concrete);
                so.name = (string)json["name"] ?? concrete.Name;
                Populate(so, json);
                so.SendAwake();
                return so;
            }
        }

        sealed class ColorConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => t == typeof(Color);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => throw new NotSupportedException();
            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s)
            {
                if (reader.TokenType == JsonToken.String) return ColorUtility.TryParseHtmlString((string)reader.Value, out var c) ? c : Color.white;
                var j = JObject.Load(reader);
                return new Color((float?)j["r"] ?? 0, (float?)j["g"] ?? 0, (float?)j["b"] ?? 0, (float?)j["a"] ?? 1);
            }
        }
    }
}
