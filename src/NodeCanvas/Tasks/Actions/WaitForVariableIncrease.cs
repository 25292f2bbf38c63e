using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Threading.Tasks;
using UnityAtoms.BaseAtoms;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class WaitForVariableIncrease : ActionTask {
		public BBParameter<IntReference> IntReference;

		/// <summary>
		/// Polls once per yield until the value differs from the one read at start. Any change ends
		/// the wait, a decrease as well as an increase.
		/// </summary>
		async protected override void OnExecute() {
			int oldVal = IntReference.value.Value;
			while (oldVal == IntReference.value.Value)
			{
				await Task.Yield();
			}

			EndAction(true);
		}
	}
}
