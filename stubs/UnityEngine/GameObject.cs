// Stand-in for UnityEngine.GameObject: active state, components and the lifecycle they go through.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool isAsset;
        Scene sceneField;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] types) : this(name, false) { foreach (var t in types) AddComponent(t); }
        internal GameObject(string name, bool raw)
        {
            this.name = name;
            var t = new Transform();
            t.AttachRaw(this, false);
            components.Add(t);
            EngineLoop.gameObjects.Add(this);
            sceneField = SceneManager.GetActiveScene();
            if (!raw && EngineLoop.IsDeferred) EngineLoop.DeferWake(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws a UnityException when
        /// the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && !isAsset && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene
        {
            get => transform.parent != null ? transform.root.gameObject.sceneField : sceneField;
            set => sceneField = value;
        }
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            bool now = activeInHierarchy;
            if (EngineLoop.IsDeferred && !isAsset) { EngineLoop.DeferWake(this); return; }
            if (!was && now) Wake();
            else if (was && !now) Sleep();
        }

        /// Runs Awake/OnEnable on every active component below this object that hasn't had them.
        internal void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (!mb.awoken) { mb.awoken = true; EngineLoop.behaviours.Add(mb); mb.Send("Awake"); }
                    if (!activeInHierarchy) return;
                    if (mb.enabledField && !mb.enableCalled && !mb.destroyed) { mb.enableCalled = true; mb.Send("OnEnable"); }
                }
            foreach (var child in transform.children.ToArray()) child.gameObject.Wake();
        }

        internal void Sleep()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb.enableCalled)
                {
                    mb.enableCalled = false;
                    mb.StopAllCoroutines();
                    mb.Send("OnDisable");
                }
            foreach (var child in transform.children.ToArray()) if (child.gameObject.activeSelfField) child.gameObject.Sleep();
        }

        internal void DestroyHierarchy()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyHierarchy();
            if (activeInHierarchy) Sleep();
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken) mb.Send("OnDestroy");
                }
            foreach (var c in components) { c.destroyed = true; if (c is MonoBehaviour mb) EngineLoop.behaviours.Remove(mb); }
            transform.SetParentRaw(null);
            destroyed = true;
            EngineLoop.gameObjects.Remove(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ReplaceWithRect();
                return transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            c.AttachRaw(this);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                if (EngineLoop.IsDeferred) EngineLoop.DeferWake(this);
                else
                {
                    mb.awoken = true; EngineLoop.behaviours.Add(mb); mb.Send("Awake");
                    if (mb.enabledField && activeInHierarchy && !mb.destroyed) { mb.enableCalled = true; mb.Send("OnEnable"); }
                }
            }
            return c;
        }

        internal void ReplaceWithRect()
        {
            var old = transform;
            var rt = new RectTransform();
            rt.AttachRaw(this, false);
            components[0] = rt;
            rt.TakeOver(old);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive, true);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive, bool first)
        {
            bool active = go.transform.root.gameObject.isAsset ? go.activeSelfField : go.activeInHierarchy;
            if (!includeInactive && !active && !first) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, list, includeInactive, false);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var root in EngineLoop.gameObjects.Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    var t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return EngineLoop.gameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindWithTag(string tag) => EngineLoop.gameObjects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored, so nothing is reported when no component has the
            // method, unlike Unity, which logs an error under RequireReceiver.
            foreach (var mb in GetComponents<MonoBehaviour>()) mb.SendWithArg(methodName, value);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
