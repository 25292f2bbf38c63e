/*
 * Shows two facing pages of level slots for GlobalRef's current level type and progression. Each
 * page is a prefab group from levelLayout, instantiated under the left or right anchor, with its
 * slots filled by running level number. Pages move two at a time, and setting currentPage redraws
 * only when the value changes. It also redraws on enable and when the difficulty changes.
 */
using System;
using Core.LevelManagement;
using MB_Scripts;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionUI : MonoBehaviour
{
	/// <summary>
	/// Both properties are read live from GlobalRef on every access.
	/// </summary>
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
		// A page past the end moves back to the start of the last spread. Example: with 5 layouts
		// page 9 becomes 4; with 4 layouts it becomes 2.
		if (_currentPage < 0)
		{
			_currentPage = 0;
		}
		if (_currentPage >= count)
		{
			if (count % 2 == 0)
			{
				_currentPage = count - 2;
			}
			else
			{
				_currentPage = count - 1;
			}
		}
		// Summing the slot counts of all earlier pages gives the progression index of the left
		// page's first slot. Example: pages of 6 slots and page 2 give 12, so the first slot is
		// numbered 13.
		int levelsBefore = 0;
		for (int i = 0; i < _currentPage; i++)
		{
			levelsBefore += levelType.levelLayout[i].levelUIs.Count;
		}
		// Destroy takes effect at the end of the frame, so for that frame the old groups sit
		// beside the new ones.
		CleanGameObject();
		BaseLevelSelectionGroup leftGroup = UnityEngine.Object.Instantiate(levelType.levelLayout[_currentPage], groupPositionLeft);
		// DontSave keeps the spawned groups out of scene saving.
		leftGroup.hideFlags = HideFlags.DontSave;
		for (int j = 0; j < leftGroup.levelUIs.Count; j++)
		{
			LevelUI2 levelUI = leftGroup.levelUIs[j];
			// Slots past the last level in the progression are hidden.
			if (levelsBefore + j < levelProgression.progressions.Count)
			{
				levelUI.number = levelsBefore + j + 1;
				levelUI.level = levelProgression.progressions[levelsBefore + j];
				// A slot is unlocked when UnlockAll is set, or when the progression is available
				// and this index is no later than its current level index.
				levelUI.isUnlocked = SingletonSO<GlobalRef>.I.UnlockAll.Value || (levelProgression.IsAvailable() && levelsBefore + j <= levelProgression.GetCurrentLevel());
				levelUI.gameObject.SetActive(value: true);
			}
			else
			{
				levelUI.gameObject.SetActive(value: false);
			}
		}
		levelsBefore += leftGroup.levelUIs.Count;
		// The right page is built only when a layout exists after the left one.
		if (_currentPage + 1 < count)
		{
			BaseLevelSelectionGroup rightGroup = UnityEngine.Object.Instantiate(levelType.levelLayout[_currentPage + 1], groupPositionRight);
			rightGroup.hideFlags = HideFlags.DontSave;
			for (int k = 0; k < rightGroup.levelUIs.Count; k++)
			{
				LevelUI2 levelUI = rightGroup.levelUIs[k];
				if (levelsBefore + k < levelProgression.progressions.Count)
				{
					levelUI.number = levelsBefore + k + 1;
					levelUI.level = levelProgression.progressions[levelsBefore + k];
					levelUI.isUnlocked = SingletonSO<GlobalRef>.I.UnlockAll.Value || (levelProgression.IsAvailable() && levelsBefore + k <= levelProgression.GetCurrentLevel());
					levelUI.gameObject.SetActive(value: true);
				}
				else
				{
					levelUI.gameObject.SetActive(value: false);
				}
			}
			levelsBefore += rightGroup.levelUIs.Count;
		}
		prevButton.SetReceiveInput(currentPage >= 2);
		// Next needs at least two pages after the current one. Example: with 5 layouts it is
		// enabled for pages 0 to 2.
		nextButton.SetReceiveInput(currentPage < levelType.levelLayout.Count - 2);
	}

	private void CleanGameObject()
	{
		foreach (Transform child in groupPositionLeft)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		foreach (Transform child in groupPositionRight)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	public void ClickPrevButton()
	{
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
