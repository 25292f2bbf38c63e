/*
 * Shows a level's current best sale and sets each star icon and the side-quest icon to one of
 * three states. State 2 means reached by the current best, 1 means reached only by the overall
 * best, and 0 means not reached. A current best sale of 0 shows blank text.
 */
using System.Collections.Generic;
using Core.LevelManagement;
using TMPro;
using UnityEngine;

public class LevelHighscoreUI : MonoBehaviour
{
	private Level level;

	public TMP_Text highscoreUI;

	public SpriteState sidequestStarIcon;

	public List<SpriteState> starsIcon;

	/// <summary>
	/// UpdateDisplay reads level without a null check, so SetLevel must run before any direct
	/// UpdateDisplay call.
	/// </summary>
	public void SetLevel(Level level)
	{
		this.level = level;
		UpdateDisplay();
	}

	public void UpdateDisplay()
	{
		bool bestSideQuestCompleted = level.BestSideQuestCompleted;
		bool currentBestSideQuestCompleted = level.CurrentBestSideQuestCompleted;
		int bestStarObtained = level.BestStarObtained;
		int currentBestStarObtained = level.CurrentBestStarObtained;
		int currentBestSale = level.CurrentBestSaleReached;
		if (highscoreUI)
		{
			highscoreUI.text = ((currentBestSale > 0) ? currentBestSale.ToString() : "");
		}
		for (int i = 0; i < starsIcon.Count; i++)
		{
			// Example: current best 1 star, overall best 3 and 5 icons give icon 0 state 2, icons
			// 1 and 2 state 1, and icons 3 and 4 state 0.
			if (i < currentBestStarObtained)
			{
				starsIcon[i].State = 2;
			}
			else if (i < bestStarObtained)
			{
				starsIcon[i].State = 1;
			}
			else
			{
				starsIcon[i].State = 0;
			}
		}
		if (sidequestStarIcon)
		{
			if (currentBestSideQuestCompleted)
			{
				sidequestStarIcon.State = 2;
			}
			else if (bestSideQuestCompleted)
			{
				sidequestStarIcon.State = 1;
			}
			else
			{
				sidequestStarIcon.State = 0;
			}
		}
	}
}
