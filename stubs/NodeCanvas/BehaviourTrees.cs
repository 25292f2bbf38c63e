// Stand-in for NodeCanvas.BehaviourTrees: a tree of sequencer/action/condition nodes ticked once per frame by its owner.
using System;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
    [Serializable]
    public abstract class BTNode
    {
        internal abstract Status Tick();
        internal virtual void Reset() { }
        internal virtual void Pause() { }
        internal abstract IEnumerable<object> Elements();
    }

    // Runs its children in order, each until it ends; fails at the first failure.
    [Serializable]
    public class Sequencer : BTNode
    {
        public List<BTNode> children = new List<BTNode>();
        [NonSerialized] int current;

        /// <summary>
        /// This always resumes at the child that last returned Running. NodeCanvas' Sequencer also
        /// offers dynamic and random modes, which this stub lacks.
        /// </summary>
        internal override Status Tick()
        {
            while (current < children.Count)
            {
                var s = children[current].Tick();
                if (s == Status.Running) return s;
                if (s == Status.Failure) { current = 0; return s; }
                current++;
            }
            current = 0;
            return Status.Success;
        }

        internal override void Reset() { current = 0; foreach (var c in children) c.Reset(); }
        internal override void Pause() { if (current < children.Count) children[current].Pause(); }
        internal override IEnumerable<object> Elements() => children.SelectMany(c => c.Elements());
    }

    [Serializable]
    public class ActionNode : BTNode
    {
        public ActionTask action;
        internal override Status Tick() => action == null ? Status.Success : action.Execute();
        internal override void Reset() => action?.Interrupt();
        internal override void Pause() => action?.Pause();
        internal override IEnumerable<object> Elements() { if (action != null) yield return action; }
    }

    [Serializable]
    public class ConditionNode : BTNode
    {
        public ConditionTask condition;
        internal override Status Tick() => condition == null || condition.Check() ? Status.Success : Status.Failure;
        internal override IEnumerable<object> Elements() { if (condition != null) yield return condition; }
    }

    // A tree asset: "root" is any node; or "actions", a list of action tasks run as a sequence.
    public class BehaviourTree : Graph
    {
        /// <summary>
        /// NodeCanvas' BehaviourTree also has an update interval. Here the root is ticked on every
        /// UpdateGraph.
        /// </summary>
        public bool repeat = true;
        public BTNode root;
        public List<ActionTask> actions = new List<ActionTask>();

        BTNode Root => root ??= new Sequencer { children = actions.Select(a => (BTNode)new ActionNode { action = a }).ToList() };

        protected override IEnumerable<object> Elements => Root.Elements();
        protected override void OnGraphStarted() => Root.Reset();
        protected override void OnGraphUpdate()
        {
            var s = Root.Tick();
            if (s != Status.Running && !repeat) Stop(s == Status.Success);
        }
        protected override void OnGraphStoped() => Root.Reset();
        protected override void OnGraphPaused() => Root.Pause();
    }

    public class BehaviourTreeOwner : GraphOwner
    {
        public bool repeat
        {
            get => (graph as BehaviourTree)?.repeat ?? true;
            set { if (graph is BehaviourTree bt) bt.repeat = value; }
        }
    }
}
