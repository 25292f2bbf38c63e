using Core.GuidedTutorial;
using Cysharp.Threading.Tasks;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class HighlightObject : ActionTask {
		public BBParameter<GameObject> gameObject;
		protected override string OnInit() {
			return null;
		}

		/// <summary>
		/// The action completes only after the highlight call finishes. A null object is passed
		/// through as is.
		/// </summary>
		async protected override void OnExecute() {
			await SingletonMB<GuidedTutorialManager>.I.HighlightObject(gameObject.value);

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
