/*
 * A NodeCanvas action that waits for the item picker's onNextStage event to fire once, then
 * succeeds.
 */
using Core.Dish;
using Cysharp.Threading.Tasks;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	public class WaitForItemPicker : ActionTask {
		public BBParameter<ItemPicker> itemPicker;

		async protected override void OnExecute() {
			await itemPicker.value.onNextStage.ToUniTask();
			EndAction(true);
		}
	}
}
