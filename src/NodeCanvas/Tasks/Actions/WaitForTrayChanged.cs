using Core.Dish;
using MB_Scripts;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class WaitForTrayChanged : ActionTask {

		/// <summary>
		/// Forces the trash button to accept input until any tray slot changes, then restores it.
		/// </summary>
		async protected override void OnExecute() {
			var tray = SingletonMB<Tray>.I;
			var trashButton = SingletonMB<TrayUI>.I.trashButton;
			trashButton.receiveInputController.enableBehaviour = BoolController.Behaviour.AlwaysTrue;
			try
			{
				if (tray)
				{
					// With no tray the wait is skipped and the action ends right away.
					await tray.OnSlotChanged.ToUniTask();
				}
			}
			finally
			{
				trashButton.receiveInputController.enableBehaviour = BoolController.Behaviour.Normal;
				EndAction(true);
			}
		}
	}
}
