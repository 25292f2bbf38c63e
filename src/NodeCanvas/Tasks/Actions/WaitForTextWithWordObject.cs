using Cysharp.Threading.Tasks;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class WaitForTextWithWordObject : ActionTask {
		public BBParameter<TextWithWordObject> wordObject;
		public BBParameter<bool> enableWordObject = true;
		
		/// <summary>
		/// Subscribes to the trigger before forcing input on, so a trigger fired right after
		/// enabling is not missed.
		/// </summary>
		async protected override void OnExecute() {
			if (wordObject.value == null) {
				EndAction(true);
				return;
			}

			var onFinishTask = wordObject.value.OnTriggered.ToUniTask();
			if (enableWordObject.value)
			{
				wordObject.value.receiveInputController.enableBehaviour = BoolController.Behaviour.AlwaysTrue;
			}
			try
			{
				if (wordObject.value)
				{
					await onFinishTask;
				}
			}
			finally
			{
				if (enableWordObject.value)
				{
					wordObject.value.receiveInputController.enableBehaviour = BoolController.Behaviour.Normal;
				}
				EndAction(true);
			}
		}

		/// <summary>
		/// Ends the action if the word object is cleared while still waiting.
		/// </summary>
		protected override void OnUpdate() {
			if (wordObject.value == null)
			{
				EndAction(true);
			}
		}
	}
}
