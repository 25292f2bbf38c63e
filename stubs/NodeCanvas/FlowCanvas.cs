// Stand-in for FlowCanvas: the node types the game derives from, with flow and value ports; no flow script is built here, so an output has only the inputs connected to it.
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
        public virtual string name => GetType().GetCustomAttribute<NameAttribute>()?.name ?? GetType().Name;

        protected abstract void RegisterPorts();
        public virtual void OnGraphStarted() { }
        public virtual void OnGraphStoped() { }

        protected FlowOutput AddFlowOutput(string name) => new FlowOutput(name);
        protected ValueOutput AddValueOutput(string name, Type type, Func<object> getter) => new ValueOutput(name, type, getter);
    }

    [Serializable]
    public abstract class EventNode : FlowNode { }
}
