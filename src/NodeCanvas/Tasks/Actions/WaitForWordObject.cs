using Core.Words;
using Cysharp.Threading.Tasks;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Threading;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class WaitForWordObject : ActionTask {
		public BBParameter<WordObject> wordObject;
		public BBParameter<bool> enableWordObject = true;
		public BBParameter<string> immediateEvent;
		private CancellationTokenSource cts;
		
		/// <summary>
		/// Both completion events are subscribed before input is enabled. The immediate event is
		/// sent first, and the action ends only after full completion, or when it is stopped.
		/// </summary>
		async protected override void OnExecute() {
			if (wordObject.value == null) {
				EndAction(true);
				return;
			}

			cts = new CancellationTokenSource();
			var onImmediateFinishTask = wordObject.value.OnWordImmediateCompleted.ToUniTask(cts.Token);
			var onFinishTask = wordObject.value.OnWordCompleted.ToUniTask(cts.Token);
			if (enableWordObject.value)
			{
				wordObject.value.receiveInputController.enableBehaviour = BoolController.Behaviour.AlwaysTrue;
			}
			try
			{
				if (wordObject.value)
				{
					if (await onImmediateFinishTask.SuppressCancellationThrow()) return;
				}
				SendEvent(immediateEvent.value);
			}
			finally
			{
				// OnUpdate stops the wait when the word object is gone, which has no input to give back.
				if (enableWordObject.value && wordObject.value)
				{
					wordObject.value.receiveInputController.enableBehaviour = BoolController.Behaviour.Normal;
				}
				try
				{
					if (wordObject.value)
					{
						await onFinishTask.SuppressCancellationThrow();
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

		protected override void OnStop() {
			cts?.Cancel();
		}
	}
}
