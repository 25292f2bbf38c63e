// Stand-in for FlowCanvas: flow scripts whose nodes register flow/value ports; calling a flow output runs the connected inputs.
using System;
using System.Collections.Generic;
using System.Reflection;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace FlowCanvas
{
    public struct Flow { }

    public class FlowOutput
    {
        public readonly string name;
        internal readonly List<FlowInput> targets = new List<FlowInput>();
        internal FlowOutput(string name) { this.name = name; }
        public void Call(Flow f) { foreach (var t in targets.ToArray()) t.pointer(f); }
    }

    public class FlowInput
    {
        public readonly string name;
        internal readonly Action<Flow> pointer;
        internal FlowInput(string name, Action<Flow> pointer) { this.name = name; this.pointer = pointer; }
    }

    public class ValueOutput
    {
        public readonly string name;
        public readonly Type type;
        readonly Func<object> getter;
        internal ValueOutput(string name, Type type, Func<object> getter) { this.name = name; this.type = type; this.getter = getter; }
        public object GetValue() => getter();
    }

    [Serializable]
    public abstract class FlowNode
    {
        [NonSerialized] internal Dictionary<string, object> ports;

        public virtual string name => GetType().GetCustomAttribute<NameAttribute>()?.name ?? GetType().Name;

        protected abstract void RegisterPorts();
        public virtual void OnGraphStarted() { }
        public virtual void OnGraphStoped() { }

        internal void BuildPorts() { ports = new Dictionary<string, object>(); RegisterPorts(); }
        protected FlowOutput AddFlowOutput(string name) => Add(name, new FlowOutput(name));
        protected FlowInput AddFlowInput(string name, Action<Flow> pointer) => Add(name, new FlowInput(name, pointer));
        protected ValueOutput AddValueOutput(string name, Type type, Func<object> getter) => Add(name, new ValueOutput(name, type, getter));
        T Add<T>(string name, T port) { ports[name] = port; return port; }
    }

    [Serializable]
    public abstract class EventNode : FlowNode { }

    // Links the flow output "output" of node index "from" to the flow input "input" of node index "to".
    [Serializable]
    public class FlowConnection
    {
        public int from, to;
        public string output, input;
    }

    public class FlowScript : Graph
    {
        public List<FlowNode> nodes = new List<FlowNode>();
        public List<FlowConnection> connections = new List<FlowConnection>();

        protected override IEnumerable<object> Elements => nodes;

        protected override void OnGraphStarted()
        {
            foreach (var n in nodes) n.BuildPorts();
            foreach (var c in connections)
                ((FlowOutput)nodes[c.from].ports[c.output]).targets.Add((FlowInput)nodes[c.to].ports[c.input]);
            foreach (var n in nodes) n.OnGraphStarted();
        }

        protected override void OnGraphUpdate() { }
        protected override void OnGraphStoped() { foreach (var n in nodes) n.OnGraphStoped(); }
    }

    public class FlowScriptController : GraphOwner { }
}
