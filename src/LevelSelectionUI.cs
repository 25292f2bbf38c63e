using System;
using Core.LevelManagement;
using MB_Scripts;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Open-book view of one progression's levels: two layout pages per spread, left and right, each
/// filled with consecutive levels.
/// </summary>
public class LevelSelectionUI : MonoBehaviour
{
	public LevelProgression levelProgression => global::SingletonSO<GlobalRef>.I.CurrentProgression;

	public LevelType levelType => global::SingletonSO<GlobalRef>.I.CurrentLevelType;

	public int currentPage
	{
		get
		{
			return _currentPage;
		}
		set
		{
			if (_currentPage != value)
			{
				_currentPage = value;
				UpdateDisplay();
			}
		}
	}

	[SerializeField]
	private Image imageOpenBook;

	[SerializeField]
	private ButtonKeyObject backButton;

	[SerializeField]
	private ButtonKeyObject prevButton;

	[SerializeField]
	private ButtonKeyObject nextButton;

	[SerializeField]
	private Transform groupPositionLeft;

	[SerializeField]
	private Transform groupPositionRight;

	[SerializeField]
	[HideInInspector]
	private int _currentPage;

	private void OnEnable()
	{
		backButton.SetReceiveInput(value: true);
		prevButton.OnKeyPressed.AddListener(ClickPrevButton);
		nextButton.OnKeyPressed.AddListener(ClickNextButton);
		SingletonSO<GameBalance>.I.difficulty.Changed.Register(UpdateDisplay);
		UpdateDisplay();
	}

	private void OnDisable()
	{
		backButton.SetReceiveInput(value: false);
		prevButton.OnKeyPressed.RemoveListener(ClickPrevButton);
		nextButton.OnKeyPressed.RemoveListener(ClickNextButton);
		SingletonSO<GameBalance>.I.difficulty.Changed.Unregister(UpdateDisplay);
	}

	public void UpdateDisplay()
	{
		imageOpenBook.sprite = levelType.bookImageOpen;
		int count = levelType.levelLayout.Count;
		// The page is clamped into range on every refresh, even when set directly.
		if (_currentPage < 0)
		{
			_currentPage = 0;
		}
		if (_currentPage >= count)
		{
			// The clamp keeps even spreads, e.g. 6 layouts clamp to 4 and 5 layouts to 4.
			if (count % 2 == 0)
			{
				_currentPage = count - 2;
			}
			else
			{
				_currentPage = count - 1;
			}
		}
		// Levels on earlier pages are counted to get the first level index of the left page.
		int num = 0;
		for (int i = 0; i < _currentPage; i++)
		{
			num += levelType.levelLayout[i].levelUIs.Count;
		}
		// Old pages are destroyed before new copies are made; Destroy runs at frame end, so both
		// sets exist for that frame.
		CleanGameObject();
		BaseLevelSelectionGroup baseLevelSelectionGroup = UnityEngine.Object.Instantiate(levelType.levelLayout[_currentPage], groupPositionLeft);
		// DontSave keeps the runtime copies out of saved scenes.
		baseLevelSelectionGroup.hideFlags = HideFlags.DontSave;
		for (int j = 0; j < baseLevelSelectionGroup.levelUIs.Count; j++)
		{
			LevelUI2 levelUI = baseLevelSelectionGroup.levelUIs[j];
			// Slots past the last level of the progression are hidden.
			if (num + j < levelProgression.progressions.Count)
			{
				levelUI.number = num + j + 1;
				levelUI.level = levelProgression.progressions[num + j];
				// A level is open when unlock-all is on, or when the progression is available and
				// the level is not past its current level.
				levelUI.isUnlocked = SingletonSO<GlobalRef>.I.UnlockAll.Value || (levelProgression.IsAvailable() && num + j <= levelProgression.GetCurrentLevel());
				levelUI.gameObject.SetActive(value: true);
			}
			else
			{
				levelUI.gameObject.SetActive(value: false);
			}
		}
		num += baseLevelSelectionGroup.levelUIs.Count;
		// An odd layout count leaves the right page empty on the last spread.
		if (_currentPage + 1 < count)
		{
			BaseLevelSelectionGroup baseLevelSelectionGroup2 = UnityEngine.Object.Instantiate(levelType.levelLayout[_currentPage + 1], groupPositionRight);
			baseLevelSelectionGroup2.hideFlags = HideFlags.DontSave;
			for (int k = 0; k < baseLevelSelectionGroup2.levelUIs.Count; k++)
			{
				LevelUI2 levelUI2 = baseLevelSelectionGroup2.levelUIs[k];
				if (num + k < levelProgression.progressions.Count)
				{
					levelUI2.number = num + k + 1;
					levelUI2.level = levelProgression.progressions[num + k];
					levelUI2.isUnlocked = SingletonSO<GlobalRef>.I.UnlockAll.Value || (levelProgression.IsAvailable() && num + k <= levelProgression.GetCurrentLevel());
					levelUI2.gameObject.SetActive(value: true);
				}
				else
				{
					levelUI2.gameObject.SetActive(value: false);
				}
			}
			num += baseLevelSelectionGroup2.levelUIs.Count;
		}
		prevButton.SetReceiveInput(currentPage >= 2);
		nextButton.SetReceiveInput(currentPage < levelType.levelLayout.Count - 2);
	}

	private void CleanGameObject()
	{
		foreach (Transform item in groupPositionLeft)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		foreach (Transform item2 in groupPositionRight)
		{
			UnityEngine.Object.Destroy(item2.gameObject);
		}
	}

	public void ClickPrevButton()
	{
		// Pages move by two so the left page always stays on an even index.
		if (currentPage >= 2)
		{
			currentPage -= 2;
		}
	}

	public void ClickNextButton()
	{
		if (currentPage < levelType.levelLayout.Count - 2)
		{
			currentPage += 2;
		}
	}
}
