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
    }

    public class ValueOutput
    {
        public readonly string name;
        public readonly Type type;
        readonly Func<object> getter;
        internal ValueOutput(string name, Type type, Func<object> getter) { this.name = name; this.type = type; this.getter = getter; }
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
        protected ValueOutput AddValueOutput(string name, Type type, Func<object> getter) => Add(name, new ValueOutput(name, type, getter));
        T Add<T>(string name, T port) { ports[name] = port; return port; }
    }

    [Serializable]
    public abstract class EventNode : FlowNode { }
}
