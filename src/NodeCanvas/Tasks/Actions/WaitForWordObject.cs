using Core.Words;
using Cysharp.Threading.Tasks;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class WaitForWordObject : ActionTask {
		public BBParameter<WordObject> wordObject;
		public BBParameter<bool> enableWordObject = true;
		public BBParameter<string> immediateEvent;
		
		/// <summary>
		/// Both completion events are subscribed before input is enabled. The immediate event is
		/// sent first, and the action ends only after full completion.
		/// </summary>
		async protected override void OnExecute() {
			if (wordObject.value == null) {
				EndAction(true);
				return;
			}

			var onImmediateFinishTask = wordObject.value.OnWordImmediateCompleted.ToUniTask();
			var onFinishTask = wordObject.value.OnWordCompleted.ToUniTask();
			if (enableWordObject.value)
			{
				wordObject.value.receiveInputController.enableBehaviour = BoolController.Behaviour.AlwaysTrue;
			}
			try
			{
				if (wordObject.value)
				{
					await onImmediateFinishTask;
				}
				SendEvent(immediateEvent.value);
			}
			finally
			{
				if (enableWordObject.value)
				{
					wordObject.value.receiveInputController.enableBehaviour = BoolController.Behaviour.Normal;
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

					EndAction(true);
				}
			}
		}

		protected override void OnUpdate() {
			if (wordObject.value == null)
			{
				EndAction(true);
			}
		}
	}
}
