/*
 * Lets the player step the shared GameBalance difficulty down or up one level with two buttons,
 * and shows the localized name of the current level. Button listeners and the difficulty change
 * callback are added in OnEnable and removed in OnDisable. UpdateDisplay runs on every change, so
 * the label and button states follow the value however it was set.
 */
using MB_Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class DifficultySelectorUI : MonoBehaviour
{
	#region Monobehaviour

	private void OnEnable()
	{
		this.prevDifficultyButton.OnKeyReleased.AddListener(this.PrevDifficulty);
		this.nextDifficultyButton.OnKeyReleased.AddListener(this.NextDifficulty);
		SingletonSO<GameBalance>.I.difficulty.Changed.Register(this.UpdateDisplay);
		// Syncs the label and buttons with the current value right away instead of waiting for a
		// change.
		this.UpdateDisplay();
	}

	private void OnDisable()
	{
		this.prevDifficultyButton.OnKeyReleased.RemoveListener(this.PrevDifficulty);
		this.nextDifficultyButton.OnKeyReleased.RemoveListener(this.NextDifficulty);
		SingletonSO<GameBalance>.I.difficulty.Changed.Unregister(this.UpdateDisplay);
	}

	#endregion

	#region Private
	#region Serialize Fields

	[SerializeField]
	private ButtonKeyObject prevDifficultyButton;

	[SerializeField]
	private ButtonKeyObject nextDifficultyButton;

	[SerializeField]
	private TMP_Text difficultyText;
	#endregion

	#region MonoBehaviours
	#endregion
	#region Methods
	private void PrevDifficulty()
	{
		SingletonSO<GameBalance>.I.SetDifficulty(Mathf.Clamp((int)SingletonSO<GameBalance>.I.difficulty.Value - 1, (int)LevelDifficulty.VeryEasy, (int)LevelDifficulty.VeryHard));
	}

	private void NextDifficulty()
	{
		SingletonSO<GameBalance>.I.SetDifficulty(Mathf.Clamp((int)SingletonSO<GameBalance>.I.difficulty.Value + 1, (int)LevelDifficulty.VeryEasy, (int)LevelDifficulty.VeryHard));
	}

	private void UpdateDisplay()
	{
		LevelDifficulty difficulty = SingletonSO<GameBalance>.I.difficulty.Value;
		int diff = (int)difficulty;
		// Stops the button that would step past either end from receiving input, so neither button
		// is active at VeryHard or VeryEasy respectively.
		this.nextDifficultyButton.SetReceiveInput(diff != (int)LevelDifficulty.VeryHard);
		this.prevDifficultyButton.SetReceiveInput(diff != (int)LevelDifficulty.VeryEasy);
		this.difficultyText.SetText(difficulty.ToLocalizedString());
	}
	#endregion

	#region Functions
	#endregion

	#region Event Handlers
	#endregion

	#endregion
}
