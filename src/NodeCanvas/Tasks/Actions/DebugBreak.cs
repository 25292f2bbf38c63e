/*
 * A NodeCanvas action that calls EndAction as soon as it executes.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
	[Name("Debug Break")]
    [Category("✫ Utility")]
    [Description("Pause Unity Editor.")]
	public class DebugBreak : ActionTask
    {
        protected override void OnExecute()
        {
            EndAction();
        }
    }
}
