/*
 * Runs a carousel of progression books. The selected index is stored in the global blackboard's
 * progressionIndex, so it is restored in Start. Prev and next move one book at a time and stop at
 * either end. Select writes the chosen book's progression to GlobalRef and switches the menu to
 * the level selection detail. The display also redraws when the difficulty changes.
 */
using System;
using Core.LevelManagement;
using MB_Scripts;
using NodeCanvas.Framework;
using UnityAtoms.BaseAtoms;
using UnityEngine;

public class LevelSelectBooksUI : MonoBehaviour
{
	[SerializeField]
	private ButtonKeyObject prevButton;

	[SerializeField]
	private ButtonKeyObject nextButton;

	[SerializeField]
	private ButtonKeyObject selectButton;

	/// <summary>
	/// The array stays empty until Start collects the child books. OnEnable on the first enable
	/// runs before Start, so it skips the redraw while the array is empty.
	/// </summary>
	private ProgressionBookUI[] _books = Array.Empty<ProgressionBookUI>();

	private int _levelProgressionIndex;

	private GlobalBlackboard _blackboard;

	private void Awake()
	{
		prevButton.OnKeyReleased.AddListener(PreviousProgression);
		nextButton.OnKeyReleased.AddListener(NextProgression);
		selectButton.OnKeyReleased.AddListener(SelectProgression);
		_blackboard = GlobalBlackboard.Find("global");
	}

	private void Start()
	{
		_books = GetComponentsInChildren<ProgressionBookUI>();
		_levelProgressionIndex = _blackboard.GetVariableValue<int>("progressionIndex");
		UpdateDisplay();
	}

	private void OnEnable()
	{
		SingletonSO<GameBalance>.I.difficulty.Changed.Register(UpdateDisplay);
		if (_books.Length != 0)
		{
			UpdateDisplay();
		}
	}

	private void OnDisable()
	{
		SingletonSO<GameBalance>.I.difficulty.Changed.Unregister(UpdateDisplay);
	}

	private void SelectProgression()
	{
		// The same index picks the book here and, in UpdateDisplay, the progression whose
		// availability enables this button.
		SingletonSO<GlobalRef>.I.CurrentProgression = _books[_levelProgressionIndex].levelProgression;
		_blackboard.SetVariableValue("menuState", UIMenuState.LevelSelectDetail);
	}

	private void PreviousProgression()
	{
		// At the first book this does nothing and leaves the blackboard unchanged.
		if (_levelProgressionIndex == 0)
		{
			return;
		}
		_levelProgressionIndex--;
		if (_levelProgressionIndex < 0)
		{
			_levelProgressionIndex = _books.Length - 1;
		}
		_blackboard.SetVariableValue("progressionIndex", _levelProgressionIndex);
		UpdateDisplay();
	}

	private void NextProgression()
	{
		if (_levelProgressionIndex == _books.Length - 1)
		{
			return;
		}
		_levelProgressionIndex++;
		if (_levelProgressionIndex >= _books.Length)
		{
			_levelProgressionIndex = 0;
		}
		_blackboard.SetVariableValue("progressionIndex", _levelProgressionIndex);
		UpdateDisplay();
	}

	private void UpdateDisplay()
	{
		// Prev and next input are turned off at the first and last book.
		prevButton.SetReceiveInput(_levelProgressionIndex > 0);
		nextButton.SetReceiveInput(_levelProgressionIndex < _books.Length - 1);
		// Select accepts input only when the progression at this index reports itself available.
		selectButton.SetReceiveInput(SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions[_levelProgressionIndex].IsAvailable());
		for (int i = 0; i < _books.Length; i++)
		{
			// Books more than one step away hide at ±630; direct neighbours at ±420 are shown
			// but not highlighted.
			if (i < _levelProgressionIndex - 1)
			{
				_books[i].Highlight(isActive: false, isHighlighted: false, -630f);
			}
			else if (i > _levelProgressionIndex + 1)
			{
				_books[i].Highlight(isActive: false, isHighlighted: false, 630f);
			}
			else if (i == _levelProgressionIndex - 1)
			{
				_books[i].Highlight(isActive: true, isHighlighted: false, -420f);
			}
			else if (i == _levelProgressionIndex + 1)
			{
				_books[i].Highlight(isActive: true, isHighlighted: false, 420f);
			}
			else if (i == _levelProgressionIndex)
			{
				_books[i].Highlight(isActive: true, isHighlighted: true, 0f);
			}
		}
	}
}
