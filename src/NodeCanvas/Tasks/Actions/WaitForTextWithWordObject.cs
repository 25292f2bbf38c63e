/*
 * A NodeCanvas action that can force the word object's input on, waits for its OnTriggered event,
 * then restores normal input and succeeds. OnStop cancels the wait. OnUpdate ends the action once
 * the object is gone.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class WaitForTextWithWordObject : ActionTask {
		public BBParameter<TextWithWordObject> wordObject;
		public BBParameter<bool> enableWordObject = true;
		private CancellationTokenSource cts;
		
		async protected override void OnExecute() {
			// With no object there is nothing to wait for, so the action succeeds at once.
			if (wordObject.value == null) {
				EndAction(true);
				return;
			}

			cts = new CancellationTokenSource();
			// The task is created before input is forced on, so a trigger right after enabling is
			// not missed.
			var onFinishTask = wordObject.value.OnTriggered.ToUniTask(cts.Token);
			if (enableWordObject.value)
			{
				wordObject.value.receiveInputController.enableBehaviour = BoolController.Behaviour.AlwaysTrue;
			}
			try
			{
				// Unity's truth test skips the wait when the object was destroyed in the meantime.
				if (wordObject.value)
				{
					await onFinishTask;
				}
			}
			catch (OperationCanceledException)
			{
				// Stopped before the trigger.
			}
			finally
			{
				// OnUpdate stops the wait when the word object is gone, which has no input to give back.
				if (enableWordObject.value && wordObject.value)
				{
					wordObject.value.receiveInputController.enableBehaviour = BoolController.Behaviour.Normal;
				}
				// Runs after a trigger, a cancellation or a missing object alike, so the action
				// always succeeds.
				EndAction(true);
			}
		}

		protected override void OnUpdate() {
			if (wordObject.value == null)
			{
				EndAction(true);
			}
		}

		protected override void OnStop() {
			// cts stays null when the action ended early on a missing object, hence the null
			// check.
			cts?.Cancel();
		}
	}
}
