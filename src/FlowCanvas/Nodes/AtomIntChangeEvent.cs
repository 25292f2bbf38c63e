/*
 * Fires the node's "Out" flow when the assigned Unity Atoms int variable raises its Changed event.
 * It subscribes while the graph runs and unsubscribes when the graph stops.
 */
using FlowCanvas;
using ParadoxNotion.Design;
using UnityAtoms.BaseAtoms;

namespace FlowCanvas.Nodes
{
    [Name("On Atom Int Change", 0)]
    [Category("Events/Other")]
    [Description("Called when atom int variable change. (Not whenever it is set).")]
    public class AtomIntChangeEvent : EventNode
    {
        public IntVariable targetVariable;
        private FlowOutput fOut;

        public override string name => $"{base.name} [{targetVariable?.name}]";

        public override void OnGraphStarted()
        {
            if (targetVariable == null) return;
            // The handler is unregistered before it is registered, so starting twice in a row
            // still leaves one subscription.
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

            AddValueOutput("Value", typeof(int), () => targetVariable?.Value);
            AddValueOutput("OldValue", typeof(int), () => targetVariable?.OldValue);
        }

        private void OnValueChanged(int value)
        {
            // The argument goes unused; connected nodes pull Value and OldValue from the ports
            // instead.
            fOut.Call(new Flow());
        }
    }
}
