/*
 * Controls one level slot. Setting the number or level redraws the header, description, both
 * images and the high score, but only when the value actually changes. Setting the unlocked flag
 * fires OnUnlocked or OnLocked on a change. When the header's word is triggered, the level becomes
 * GlobalRef's current level and the menu switches to the level detail.
 */
using Core.LevelManagement;
using MB_Scripts;
using NodeCanvas.Framework;
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelUI2 : MonoBehaviour
{
	/// <summary>
	/// Neither event fires for the starting value; each fires only when isUnlocked flips.
	/// </summary>
	public UnityEvent OnLocked = new UnityEvent();

	public UnityEvent OnUnlocked = new UnityEvent();

	[SerializeField]
	[HideInInspector]
	private int _number;

	[SerializeField]
	[HideInInspector]
	private Level _level;

	[SerializeField]
	[HideInInspector]
	private bool _isUnlocked;

	public TextWithWordObject headerUI;

	public TMP_Text descUI;

	public LevelHighscoreUI levelHighScoreUI;

	public Image image;

	public Image image2;

	public int number
	{
		get
		{
			return _number;
		}
		set
		{
			if (_number != value)
			{
				_number = value;
				UpdateDisplay();
			}
		}
	}

	public Level level
	{
		get
		{
			return _level;
		}
		set
		{
			if (_level != value)
			{
				_level = value;
				UpdateDisplay();
			}
		}
	}

	public bool isUnlocked
	{
		get
		{
			return _isUnlocked;
		}
		set
		{
			if (_isUnlocked != value)
			{
				_isUnlocked = value;
				if (_isUnlocked)
				{
					OnUnlocked.Invoke();
				}
				else
				{
					OnLocked.Invoke();
				}
			}
		}
	}

	private void OnEnable()
	{
		headerUI.OnTriggered.AddListener(OnTriggeredHandler);
		// Values set while the slot was inactive are drawn here.
		UpdateDisplay();
	}

	private void OnDisable()
	{
		headerUI.OnTriggered.RemoveListener(OnTriggeredHandler);
	}

	/// <summary>
	/// The index from the header is ignored.
	/// </summary>
	private void OnTriggeredHandler(int index)
	{
		SingletonSO<GlobalRef>.I.CurrentLevel = level;
		GlobalBlackboard.Find("global").SetVariableValue("menuState", UIMenuState.LevelDetail);
	}

	public void LoadLevel()
	{
		GlobalBlackboard.Find("global").SetVariableValue("menuState", UIMenuState.LevelSelectDetail);
		SingletonSO<GlobalRef>.I.PlayLevel(level);
	}

	private void UpdateDisplay()
	{
		// Without a level, nothing is drawn and earlier content stays.
		if (level == null)
		{
			return;
		}
		if (headerUI)
		{
			// Example: number 3 produces 3. followed by the level title.
			headerUI.rawText = string.Format("{0}. {1}", number, level.title);
		}
		if (descUI)
		{
			descUI.text = level.description;
		}
		if (image)
		{
			// If the level has no sprite, the image is disabled rather than left with an old
			// sprite.
			if (level.image)
			{
				image.enabled = true;
				image.sprite = level.image;
				image.GetComponent<AutoAspectRatioFitter>()?.UpdateDisplay();
			}
			else
			{
				image.enabled = false;
			}
		}
		if (image2)
		{
			if (level.image2)
			{
				image2.enabled = true;
				image2.sprite = level.image2;
				image2.GetComponent<AutoAspectRatioFitter>()?.UpdateDisplay();
			}
			else
			{
				image2.enabled = false;
			}
		}
		if (levelHighScoreUI)
		{
			levelHighScoreUI.SetLevel(level);
		}
	}
}
