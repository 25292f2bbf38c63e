// Stand-in for NodeCanvas.StateMachines: FSM assets of states and condition transitions, run by an FSMOwner each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion;

namespace NodeCanvas.StateMachines
{
    [Serializable]
    public class FSMState
    {
        public string name;

        protected virtual void OnInit() { }
        protected virtual void OnEnter() { }
        protected virtual void OnUpdate() { }
        protected virtual void OnExit() { }
        protected virtual void OnPause() { }

        internal void Init() => OnInit();
        internal void Enter() => OnEnter();
        internal void Update() => OnUpdate();
        internal void Exit() => OnExit();
        internal void Pause() => OnPause();
    }

    // Moves from the state named "from" (any state when empty) to "to" when the condition holds (always when none).
    [Serializable]
    public class FSMTransition
    {
        public string from, to;
        public ConditionTask condition;
    }

    // A state machine asset; the first state is the start state.
    public class FSM : Graph
    {
        public List<FSMState> states = new List<FSMState>();
        public List<FSMTransition> transitions = new List<FSMTransition>();
        [NonSerialized] FSMState current;

        protected override IEnumerable<object> Elements => states.Cast<object>().Concat(transitions.Where(t => t.condition != null).Select(t => t.condition));

        protected override void OnGraphStarted()
        {
            foreach (var s in states) s.Init();
            current = states.FirstOrDefault();
            current?.Enter();
        }

        protected override void OnGraphUpdate()
        {
            foreach (var t in transitions)
            {
                if (!string.IsNullOrEmpty(t.from) && t.from != current?.name || t.to == current?.name) continue;
                if (t.condition != null && !t.condition.Check()) continue;
                current?.Exit();
                current = states.First(s => s.name == t.to);
                current.Enter();
                return;
            }
            current?.Update();
        }

        protected override void OnGraphStoped() { current?.Exit(); current = null; }
        protected override void OnGraphPaused() => current?.Pause();
    }

    public class FSMOwner : GraphOwner { }
}

namespace NodeCanvas.Tasks.Conditions
{
    // True when a blackboard variable equals "value" (converted to the variable's type); "reset" sets it back to its default after a match.
    [Serializable]
    public class CheckVariable : ConditionTask
    {
        public string variable;
        public object value;
        public bool reset;

        protected override bool OnCheck()
        {
            var current = blackboard.GetVariableValue<object>(variable);
            var expected = current == null || value == null ? value : TypeConverter.Convert(value, current.GetType());
            if (!Equals(current, expected)) return false;
            if (reset && current != null) blackboard.SetVariableValue(variable, current.GetType().IsValueType ? Activator.CreateInstance(current.GetType()) : null);
            return true;
        }
    }
}

namespace NodeCanvas.DialogueTrees
{
    static class DialogueTreesPlaceholder { }
}
