/*
 * A NodeCanvas action that passes setPaused to GlobalRef.ToggleForcePause and succeeds in the same
 * call. Its other overrides do nothing.
 */
using Cysharp.Threading.Tasks;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class SetPause : ActionTask {
		/// <summary>
		/// Defaults to true, so an unedited node pauses.
		/// </summary>
		public BBParameter<bool> setPaused = true;
		protected override string OnInit() {
			return null;
		}

		protected override void OnExecute() {
			SingletonSO<GlobalRef>.I.ToggleForcePause(setPaused.value);
			EndAction(true);
		}

		protected override void OnUpdate() {

		}

		protected override void OnStop() {

		}

		protected override void OnPause() {

		}
	}
}
