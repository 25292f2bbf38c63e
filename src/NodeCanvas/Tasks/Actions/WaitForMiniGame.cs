/*
 * A NodeCanvas action that waits for CookingManager's active mini game to raise OnMiniGameStop, or
 * succeeds at once when there is none.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions {
	[Category("Game")]
	public class WaitForMiniGame : ActionTask {
		async protected override void OnExecute() {
			var miniGame = SingletonMB<CookingManager>.I.activeMiniGame;
			// Unity's object truth test also treats a destroyed mini game as absent.
			if (miniGame)
			{
				await miniGame.OnMiniGameStop.ToUniTask();
			}

			EndAction(true);
		}
	}
}
