// Stand-in for NodeCanvas.Framework: blackboards, BBParameters, tasks, and the graph/owner base that ticks graphs in the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using ParadoxNotion;
using UnityEngine;

namespace NodeCanvas.Framework
{
    /// <summary>
    /// Only four values exist here. NodeCanvas' Status also has Error and Optional.
    /// </summary>
    public enum Status { Failure = 0, Success = 1, Running = 2, Resting = 3 }

    // Variables by name; a name "Bb/var" reaches the variable "var" of the GlobalBlackboard "Bb".
    public interface IBlackboard
    {
        /// <summary>
        /// Values are stored bare under their names. NodeCanvas keeps Variable objects in this
        /// dictionary, so code that reads Variable members does not fit this stub.
        /// </summary>
        Dictionary<string, object> variables { get; }
        IBlackboard parent { get; }
    }

    public static class IBlackboardExtensions
    {
        static IBlackboard Holder(IBlackboard bb, ref string name)
        {
            int slash = name.IndexOf('/');
            if (slash > 0 && GlobalBlackboard.Find(name.Substring(0, slash)) is GlobalBlackboard g && g) { name = name.Substring(slash + 1); return g; }
            for (var b = bb; b != null; b = b.parent) if (b.variables.ContainsKey(name)) return b;
            return null;
        }

        public static T GetVariableValue<T>(this IBlackboard bb, string name)
        {
            var holder = Holder(bb, ref name);
            return holder == null ? default : TypeConverter.Convert<T>(holder.variables[name]);
        }

        // Sets the variable where it is found, or adds it to this blackboard.
        public static void SetVariableValue(this IBlackboard bb, string name, object value)
        {
            var holder = Holder(bb, ref name) ?? bb;
            holder.variables[name] = value;
        }
    }

    public class Blackboard : MonoBehaviour, IBlackboard
    {
        [SerializeField] Dictionary<string, object> _variables = new Dictionary<string, object>();
        public Dictionary<string, object> variables => _variables;
        IBlackboard IBlackboard.parent => null;
        public T GetVariableValue<T>(string name) => IBlackboardExtensions.GetVariableValue<T>(this, name);
        public void SetVariableValue(string name, object value) => IBlackboardExtensions.SetVariableValue(this, name, value);
    }

    public class GlobalBlackboard : Blackboard
    {
        public string identifier;
        public static GlobalBlackboard Find(string name) => FindObjectsOfType<GlobalBlackboard>(true).FirstOrDefault(b => (string.IsNullOrEmpty(b.identifier) ? b.name : b.identifier) == name);
    }

    // A value given directly (JSON {"value": ...}) or read from a blackboard variable (JSON {"name": "var"}).
    [Serializable]
    public abstract class BBParameter
    {
        public string name;
        [NonSerialized] internal IBlackboard bb;
        public bool useBlackboard => !string.IsNullOrEmpty(name);

        internal static void BindFields(object owner, IBlackboard bb)
        {
            for (var t = owner.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(BBParameter).IsAssignableFrom(f.FieldType) && f.GetValue(owner) is BBParameter p) p.bb = bb;
        }
    }

    [Serializable]
    public class BBParameter<T> : BBParameter
    {
        [SerializeField, JsonProperty("value")] protected T _value;

        public BBParameter() { }
        public BBParameter(T value) { _value = value; }

        public virtual T value
        {
            get => useBlackboard ? bb.GetVariableValue<T>(name) : _value;
            set { if (useBlackboard) bb.SetVariableValue(name, value); else _value = value; }
        }

        public static implicit operator BBParameter<T>(T value) => new BBParameter<T>(value);
        public override string ToString() => useBlackboard ? "$" + name : $"{_value}";
    }

    // A parameter of a type chosen at runtime (JSON {"type": "System.Int32", "value": 5}); values are converted to that type.
    [Serializable]
    public class BBObjectParameter : BBParameter<object>
    {
        [SerializeField] string type;

        public void SetType(Type t) => type = t?.FullName;

        public override object value
        {
            get
            {
                var v = base.value;
                var t = Resources.ResolveType(type);
                return t == null || v == null ? v : TypeConverter.Convert(v, t);
            }
            set => base.value = value;
        }
    }

    public interface ITaskSystem
    {
        Component agent { get; }
        IBlackboard blackboard { get; }
        void SendEvent(string eventName);
    }

    [Serializable]
    public abstract class GraphTask
    {
        [NonSerialized] internal ITaskSystem ownerSystem;
        [NonSerialized] bool initialized;

        public Component agent => ownerSystem?.agent;
        public IBlackboard blackboard => ownerSystem?.blackboard;
        protected virtual string info => GetType().Name;
        public override string ToString() => info;

        protected virtual string OnInit() => null;
        public virtual void OnValidate(ITaskSystem ownerSystem) { }
        protected void SendEvent(string eventName) => ownerSystem?.SendEvent(eventName);

        internal void Bind(ITaskSystem system)
        {
            ownerSystem = system;
            initialized = false;
            BBParameter.BindFields(this, system.blackboard);
            OnValidate(system);
        }

        // Runs OnInit once per binding; an error text fails the task.
        internal bool Initialize()
        {
            if (initialized) return true;
            var error = OnInit();
            if (error != null) { Debug.LogError($"Task '{info}' failed to initialize: {error}"); return false; }
            return initialized = true;
        }
    }

    [Serializable]
    public abstract class ActionTask : GraphTask
    {
        [NonSerialized] Status status = Status.Resting;
        public float elapsedTime { get; private set; }

        protected virtual void OnExecute() { }
        protected virtual void OnUpdate() { }
        protected virtual void OnStop() { }
        protected virtual void OnStop(bool interrupted) => OnStop();
        protected virtual void OnPause() { }

        // Starts the action or updates it while running; returns Running until EndAction is called.
        internal Status Execute()
        {
            if (status == Status.Resting)
            {
                if (!Initialize()) return Status.Failure;
                status = Status.Running;
                elapsedTime = 0;
                OnExecute();
            }
            else if (status == Status.Running)
            {
                elapsedTime += Time.deltaTime;
                OnUpdate();
            }
            var s = status;
            if (s != Status.Running) status = Status.Resting;
            return s;
        }

        public void EndAction() => EndAction(true);
        public void EndAction(bool success)
        {
            if (status != Status.Running) return;
            status = success ? Status.Success : Status.Failure;
            OnStop(false);
        }

        internal void Interrupt()
        {
            if (status == Status.Resting) return;
            bool wasRunning = status == Status.Running;
            status = Status.Resting;
            if (wasRunning) OnStop(true);
        }

        internal void Pause() { if (status == Status.Running) OnPause(); }
    }

    [Serializable]
    public abstract class ActionTask<T> : ActionTask where T : class
    {
        public new T agent => base.agent as T ?? base.agent?.GetComponent<T>();
    }

    [Serializable]
    public abstract class ConditionTask : GraphTask
    {
        protected abstract bool OnCheck();
        /// <summary>
        /// There is no invert flag here. NodeCanvas' ConditionTask can negate its check, while this
        /// one only returns OnCheck once initialization succeeds.
        /// </summary>
        internal bool Check() => Initialize() && OnCheck();
    }

    // A graph asset; its own variables are the innermost blackboard, with the owner's blackboard as parent.
    public abstract class Graph : ScriptableObject, IBlackboard, ITaskSystem
    {
        [SerializeField] Dictionary<string, object> variables = new Dictionary<string, object>();
        [NonSerialized] IBlackboard parentBlackboard;
        [NonSerialized] Component agentComponent;
        [NonSerialized] Action<bool> onFinish;
        [NonSerialized] internal readonly List<string> receivedEvents = new List<string>();

        Dictionary<string, object> IBlackboard.variables => variables;
        IBlackboard IBlackboard.parent => parentBlackboard;
        public Component agent => agentComponent;
        public IBlackboard blackboard => this;
        public bool isRunning { get; private set; }
        public bool isPaused { get; private set; }

        /// <summary>
        /// Events are only gathered in receivedEvents, which StartGraph and each UpdateGraph clear.
        /// NodeCanvas instead passes an event to its listeners when it is sent.
        /// </summary>
        public void SendEvent(string eventName) { if (eventName != null) receivedEvents.Add(eventName); }

        protected abstract IEnumerable<object> Elements { get; }
        protected abstract void OnGraphStarted();
        protected abstract void OnGraphUpdate();
        protected abstract void OnGraphStoped();
        protected virtual void OnGraphPaused() { }

        public void StartGraph(Component agent, IBlackboard parent, Action<bool> callback)
        {
            agentComponent = agent;
            parentBlackboard = parent;
            onFinish = callback;
            isRunning = true;
            isPaused = false;
            receivedEvents.Clear();
            foreach (var e in Elements)
                if (e is GraphTask t) t.Bind(this);
                else BBParameter.BindFields(e, this);
            OnGraphStarted();
        }

        public void UpdateGraph()
        {
            if (!isRunning || isPaused) return;
            OnGraphUpdate();
            receivedEvents.Clear();
        }

        public void Pause() { if (isRunning && !isPaused) { isPaused = true; OnGraphPaused(); } }
        public void Resume() => isPaused = false;

        public void Stop(bool success = true)
        {
            if (!isRunning) return;
            isRunning = false;
            isPaused = false;
            OnGraphStoped();
            var callback = onFinish;
            onFinish = null;
            callback?.Invoke(success);
        }
    }

    // Runs a graph on this object: it starts on Start (when assigned), ticks each Update and stops when disabled.
    public abstract class GraphOwner : MonoBehaviour
    {
        public Graph graph;
        [SerializeField] Blackboard _blackboard;
        readonly Dictionary<string, object> exposedParameters = new Dictionary<string, object>();

        public IBlackboard blackboard
        {
            get { if (!_blackboard) _blackboard = GetComponent<Blackboard>(); return _blackboard; }
            set => _blackboard = value as Blackboard;
        }
        public bool isRunning => graph != null && graph.isRunning && graph.agent == this;

        public void StartBehaviour()
        {
            if (graph == null) return;
            if (isRunning) graph.Resume();
            else graph.StartGraph(this, blackboard, null);
        }

        public void StartBehaviour(Graph newGraph, Action<bool> callback = null)
        {
            if (isRunning) StopBehaviour();
            graph = newGraph;
            graph?.StartGraph(this, blackboard, callback);
        }

        public void PauseBehaviour() { if (isRunning) graph.Pause(); }
        public void StopBehaviour(bool success = true) { if (isRunning) graph.Stop(success); }

        public void SetExposedParameterValue(string name, object value)
        {
            exposedParameters[name] = value;
            if (graph != null) graph.blackboard.variables[name] = value;
        }

        public void BindExposedParameters()
        {
            if (graph == null) return;
            foreach (var p in exposedParameters) graph.blackboard.variables[p.Key] = p.Value;
        }

        void Start() { if (graph != null && !isRunning) StartBehaviour(); }
        void OnEnable() { if (started && graph != null && !isRunning) StartBehaviour(); }
        void OnDisable() => StopBehaviour();
        void Update() { if (isRunning) graph.UpdateGraph(); }
    }
}

namespace NodeCanvas.Framework.Internal
{
    public interface IReflectedWrapper { ParadoxNotion.Serialization.ISerializedReflectedInfo GetSerializedInfo(); }
}

namespace NodeCanvas.Tasks.Actions
{
    // The earlier SetField model that SetFieldSO migrates from.
    [Serializable]
    public class SetField_0
    {
        public Type targetType;
        public string fieldName;
    }
}
