using Core.GuidedTutorial;
using Cysharp.Threading.Tasks;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class HidePopUp : ActionTask {

		protected override string OnInit() {
			return null;
		}

		/// <summary>
		/// Hiding is not awaited, so the action succeeds in the same call.
		/// </summary>
		protected override void OnExecute() {
			SingletonMB<GuidedTutorialManager>.I.HidePopUp();
			EndAction(true);
		}

		//Called once per frame while the action is active.
		protected override void OnUpdate() {

		}

		//Called when the task is disabled.
		protected override void OnStop() {

		}

		//Called when the task is paused.
		protected override void OnPause() {

		}
	}
}
