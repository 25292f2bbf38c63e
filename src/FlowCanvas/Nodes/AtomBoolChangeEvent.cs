/*
 * Fires the node's "Out" flow whenever the assigned Unity Atoms bool variable raises its Changed
 * event. It subscribes when the graph starts and unsubscribes when the graph stops.
 */
using FlowCanvas;
using ParadoxNotion.Design;
using UnityAtoms.BaseAtoms;

namespace FlowCanvas.Nodes
{
    [Name("On Atom Bool Change", 0)]
    [Category("Events/Other")]
    [Description("Called when atom bool variable change. (Not whenever it is set).")]
    public class AtomBoolChangeEvent : EventNode
    {
        public BoolVariable targetVariable;
        private FlowOutput fOut;

        public override string name => $"{base.name} [{targetVariable?.name}]";

        public override void OnGraphStarted()
        {
            if (targetVariable == null) return;
            // Unregistering first means a second start without a stop does not leave the handler
            // registered twice.
            targetVariable.Changed.Unregister(OnValueChanged);
            targetVariable.Changed.Register(OnValueChanged);
        }

        public override void OnGraphStoped()
        {
            if (targetVariable == null) return;
            targetVariable.Changed.Unregister(OnValueChanged);
        }

        protected override void RegisterPorts()
        {
            fOut = AddFlowOutput("Out");

            AddValueOutput("Value", typeof(bool), () => targetVariable?.Value);
            AddValueOutput("OldValue", typeof(bool), () => targetVariable?.OldValue);
        }

        private void OnValueChanged(bool value)
        {
            // The new value is ignored here; downstream nodes read it, and the previous one,
            // through the value ports.
            fOut.Call(new Flow());
        }
    }
}
