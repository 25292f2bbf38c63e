/*
 * Fires the "Out" flow each time the assigned Unity Atoms float variable raises Changed. The
 * handler is hooked up on graph start and removed on graph stop.
 */
using FlowCanvas;
using ParadoxNotion.Design;
using UnityAtoms.BaseAtoms;

namespace FlowCanvas.Nodes
{
    [Name("On Atom Float Change", 0)]
    [Category("Events/Other")]
    [Description("Called when atom float variable change. (Not whenever it is set).")]
    public class AtomFloatChangeEvent : EventNode
    {
        public FloatVariable targetVariable;
        private FlowOutput fOut;

        public override string name => $"{base.name} [{targetVariable?.name}]";

        public override void OnGraphStarted()
        {
            if (targetVariable == null) return;
            // Removing any earlier registration before adding keeps a restarted graph from calling
            // the flow twice per change.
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

            // Both ports are evaluated when pulled, so they yield the variable's current values;
            // with no variable assigned the lambdas give null.
            AddValueOutput("Value", typeof(float), () => targetVariable?.Value);
            AddValueOutput("OldValue", typeof(float), () => targetVariable?.OldValue);
        }

        private void OnValueChanged(float value)
        {
            fOut.Call(new Flow());
        }
    }
}
