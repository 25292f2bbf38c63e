using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Threading;
using System.Threading.Tasks;
using UnityAtoms.BaseAtoms;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class WaitForVariableIncrease : ActionTask {
		public BBParameter<IntReference> IntReference;
		private CancellationTokenSource cts;

		/// <summary>
		/// Polls once per yield until the value differs from the one read at start, or the action is
		/// stopped. Any change ends the wait, a decrease as well as an increase.
		/// </summary>
		async protected override void OnExecute() {
			cts = new CancellationTokenSource();
			var ct = cts.Token;
			int oldVal = IntReference.value.Value;
			while (oldVal == IntReference.value.Value)
			{
				await Task.Yield();
				if (ct.IsCancellationRequested) return;
			}

			EndAction(true);
		}

		protected override void OnStop() {
			cts.Cancel();
		}
	}
}
