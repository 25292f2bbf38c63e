using Core.GuidedTutorial;
using Cysharp.Threading.Tasks;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class HideHighlight : ActionTask {

		protected override string OnInit() {
			return null;
		}

		/// <summary>
		/// The action stays running until the tutorial manager finishes removing the highlight,
		/// then succeeds.
		/// </summary>
		async protected override void OnExecute() {
			await SingletonMB<GuidedTutorialManager>.I.DisableHighlight();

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
