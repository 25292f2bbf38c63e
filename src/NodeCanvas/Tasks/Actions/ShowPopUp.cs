using Core.GuidedTutorial;
using Cysharp.Threading.Tasks;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class ShowPopUp : ActionTask {
		public BBParameter<bool> showContinue = true;
		public BBParameter<GameObject> highlight = new();
		public BBParameter<List<GameObject>> highlights = new(new List<GameObject>());
		public BBParameter<TutorialContent> content = new(new TutorialContent());
		protected override string OnInit() {
			return null;
		}

		/// <summary>
		/// The single highlight goes first, ahead of the list. A null list counts as empty, but a
		/// null single highlight is still prepended.
		/// </summary>
		async protected override void OnExecute() {
			await SingletonMB<GuidedTutorialManager>.I.ShowPopUpWithHighlight((highlights.value ?? Enumerable.Empty<GameObject>()).Prepend(highlight.value), content.value, showContinue.value);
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
