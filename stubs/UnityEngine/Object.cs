// Stand-in for UnityEngine.Object: identity, destroy semantics (== null once destroyed), Instantiate and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        internal bool destroyed;
        string objName;

        public virtual string name { get => objName; set => objName = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => $"{name} ({GetType().Name})";
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static void Destroy(Object obj) { if (obj is null || obj.destroyed) return; if (!EngineLoop.pendingDestroy.Contains(obj)) EngineLoop.pendingDestroy.Add(obj); }
        public static void Destroy(Object obj, float t) { if (obj is null) return; if (t <= 0) Destroy(obj); else EngineLoop.delayedDestroy.Add((Time.time + t, obj)); }
        public static void DestroyImmediate(Object obj) => DestroyNow(obj);

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go: go.DestroyHierarchy(); break;
                // Destroying a Transform here destroys its whole GameObject; Unity refuses to
                // destroy a Transform component and logs an error instead.
                case Transform t: DestroyNow(t.gameObject); break;
                case Component c: c.DestroyComponent(); break;
                default: obj.destroyed = true; break;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Any object is moved by its root here, so a child takes its whole tree along; Unity
            // accepts only a root GameObject or a component on one and warns for anything else.
            if (go != null) go.transform.root.gameObject.scene = SceneManagement.SceneManager.DontDestroyOnLoadScene;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            foreach (var go in EngineLoop.gameObjects)
            {
                if (go.destroyed || go.isAsset || !(includeInactive || go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) result.Add(c);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                result.AddRange(ScriptableObject.live.Where(s => !s.destroyed && type.IsInstanceOfType(s)));
            return result.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)InstantiateCore(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)InstantiateCore(original, parent, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)InstantiateCore(original, parent, false, position, rotation);
        }

        static Object InstantiateCore(Object original, Transform parent, bool worldSpace, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so) return Cloner.CloneScriptable(so);
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var copyGo = Cloner.CloneHierarchy(srcGo, out var map);
            copyGo.name = srcGo.name + "(Clone)";
            // A clone of a registered asset always starts active, even if the template was
            // deactivated after registering; Unity gives an inactive clone of an inactive prefab.
            if (srcGo.isAsset) copyGo.activeSelfField = true;
            var t = copyGo.transform;
            t.SetParent(parent, worldSpace);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            copyGo.scene = parent != null ? parent.gameObject.scene : SceneManagement.SceneManager.GetActiveScene();
            if (EngineLoop.IsDeferred) EngineLoop.DeferWake(copyGo);
            else copyGo.Wake();
            return original is GameObject ? copyGo : map[original];
        }
    }

    /// Copies serialized state the way Unity's Instantiate does.
    internal static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject src, out Dictionary<object, Object> map)
        {
            map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CopyObjects(src, null, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)pair.Value, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Transform st) CopyTransform(st, (Transform)pair.Value);
            return copy;
        }

        static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<object, Object> map)
        {
            var go = new GameObject(src.name, true) { activeSelfField = src.activeSelfField, tag = src.tag, layer = src.layer };
            if (src.transform is RectTransform) go.ReplaceWithRect();
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParentRaw(parent);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.AttachRaw(go);
                if (c is Behaviour b) ((Behaviour)nc).enabledField = b.enabledField;
                map[c] = nc;
            }
            foreach (var child in src.transform.children.ToArray()) CopyObjects(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyTransform(Transform s, Transform d)
        {
            d.localPositionField = s.localPositionField; d.localRotationField = s.localRotationField; d.localScaleField = s.localScaleField;
            if (s is RectTransform sr && d is RectTransform dr) sr.CopyTo(dr);
        }

        internal static ScriptableObject CloneScriptable(ScriptableObject src)
        {
            var copy = (ScriptableObject)Activator.CreateInstance(src.GetType(), true);
            copy.name = src.name + "(Clone)";
            ScriptableObject.live.Add(copy);
            CopyFields(src, copy, new Dictionary<object, Object>(ReferenceEqualityComparer.Instance) { [src] = copy });
            copy.SendAwake();
            return copy;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            // Public readonly fields count as serialized here and are copied; Unity's serializer
            // skips every readonly field.
            if (f.IsNotSerialized || f.IsInitOnly && !f.IsPublic || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.IsPublic) return true;
            foreach (var a in f.GetCustomAttributes(true))
            {
                var n = a.GetType().Name;
                if (n == "SerializeField" || n == "SerializeReference" || n == "OdinSerializeAttribute" || n == "SerializeFieldAttribute" || n == "SerializeReferenceAttribute") return true;
            }
            return false;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        static void CopyFields(object src, object dst, Dictionary<object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
        }

        static object CopyValue(object v, Dictionary<object, Object> map, Dictionary<object, object> seen)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Type || v is Delegate) return v;
            if (seen.TryGetValue(v, out var done)) return done;
            if (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && !t.IsGenericType) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                seen[v] = na;
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, seen), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                seen[v] = nl;
                foreach (var item in list) nl.Add(CopyValue(item, map, seen));
                return nl;
            }
            // Dictionaries are deep-copied into the clone here, though Unity's serializer does not
            // store dictionaries, so in Unity the clone keeps only what its constructor and field
            // initializers give.
            if (v is IDictionary dict && t.IsGenericType)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                seen[v] = nd;
                foreach (DictionaryEntry e in dict) nd[CopyValue(e.Key, map, seen)] = CopyValue(e.Value, map, seen);
                return nd;
            }
            // An object of a class without [Serializable] is handed over as the same reference, so
            // the original and the clone share it; Unity does not serialize such fields, so its
            // clone gets its own default value.
            if (!t.IsSerializable && !t.IsValueType) return v;
            var copy = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType) seen[v] = copy;
            foreach (var f in SerializedFields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, seen));
            return copy;
        }
    }
}
