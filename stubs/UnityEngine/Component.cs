// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: message methods found by reflection, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public bool CompareTag(string t) => owner.CompareTag(t);

        internal void AttachRaw(GameObject go, bool add = true)
        {
            owner = go;
            if (add) go.components.Add(this);
        }

        internal virtual void DestroyComponent()
        {
            if (this is MonoBehaviour mb)
            {
                if (mb.enableCalled) { mb.enableCalled = false; mb.Send("OnDisable"); }
                mb.StopAllCoroutines();
                if (mb.awoken) mb.Send("OnDestroy");
                EngineLoop.behaviours.Remove(mb);
            }
            destroyed = true;
            owner.components.Remove(this);
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => owner.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (!(this is MonoBehaviour mb) || gameObject == null || !gameObject.activeInHierarchy || EngineLoop.IsDeferred) return;
                if (value) gameObject.Wake();
                else if (mb.enableCalled) { mb.enableCalled = false; mb.Send("OnDisable"); }
            }
        }
        public bool isActiveAndEnabled => !destroyed && enabledField && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableCalled, started;

        internal object Send(string message) => EngineLoop.SendMessage(this, message);

        internal void SendWithArg(string message, object arg)
        {
            for (var t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= 1);
                if (m == null) continue;
                try { m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                return;
            }
        }

        /// <summary>
        /// Unity also has overloads taking a method name; here only an IEnumerator starts a
        /// coroutine.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!isActiveAndEnabled && !(gameObject != null && gameObject.activeInHierarchy))
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Coroutine.all.Add(c);
            c.Advance();
            return c;
        }
        /// <summary>
        /// Only the IEnumerator overload exists here; Unity can also stop a coroutine by its
        /// Coroutine handle or by method name.
        /// </summary>
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Coroutine.all.Where(c => c.owner == this && c.root == routine)) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in Coroutine.all.Where(c => c.owner == this)) c.done = true; }

        public static void print(object message) => Debug.Log(message);
    }
}
