/*
 * Plays the main menu music when the scene starts and shows each level's best sale. Highscore
 * slots beyond the number of progressions are hidden.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class WishlistManager : MonoBehaviour
{
	public List<LevelHighscoreUI> highscoreUIs = new List<LevelHighscoreUI>();
	public TMP_Text totalHighScore;
	
	private void Start()
	{
		SingletonSO<AudioManager2>.I.StopAllAmbiences();				
		SingletonSO<AudioManager2>.I.PlayBGM(SoundEvent.BGM.UI.MainMenu, false);
		
		// Sums each shown level's CurrentBestSaleReached into the total label.
		int total = 0;
		for(int i = 0; i < highscoreUIs.Count; i++)
		{
			var highscoreUI = highscoreUIs[i];
			// Each slot's parent is first enabled and then hidden again when no progression
			// matches. For example, 5 slots with 3 progressions hide the last two.
			highscoreUI.transform.parent.gameObject.SetActive(true);
			if (i < SingletonSO<GlobalRef>.I.CurrentProgression.progressions.Count)
			{
				var lvl = SingletonSO<GlobalRef>.I.CurrentProgression.progressions[i];
				int highscore = lvl.CurrentBestSaleReached;
				
				highscoreUI.SetLevel(lvl);
				total += highscore;
			}
			else
			{
				highscoreUI.transform.parent.gameObject.SetActive(false);
			}
		}

		totalHighScore.text = total.ToString();
	}
}
