using Core.Dish;
using Cysharp.Threading.Tasks;
using MB_Scripts;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Threading;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class WaitForTrayChanged : ActionTask {
		private CancellationTokenSource cts;

		/// <summary>
		/// Forces the trash button to accept input until any tray slot changes, or the action is
		/// stopped, then restores it.
		/// </summary>
		async protected override void OnExecute() {
			var tray = SingletonMB<Tray>.I;
			var trashButton = SingletonMB<TrayUI>.I.trashButton;
			trashButton.receiveInputController.enableBehaviour = BoolController.Behaviour.AlwaysTrue;
			cts = new CancellationTokenSource();
			try
			{
				if (tray)
				{
					// With no tray the wait is skipped and the action ends right away.
					await tray.OnSlotChanged.ToUniTask(cts.Token).SuppressCancellationThrow();
				}
			}
			finally
			{
				trashButton.receiveInputController.enableBehaviour = BoolController.Behaviour.Normal;
				EndAction(true);
			}
		}

		protected override void OnStop() {
			cts.Cancel();
		}
	}
}
