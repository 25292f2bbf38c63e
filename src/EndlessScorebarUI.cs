/*
 * Shows a timer and a score. The timer text is rewritten as mm:ss whenever the global elapsed-time
 * value changes, while the score text only changes when SetValueText is called.
 */
using TMPro;
using UnityEngine;

public class EndlessScorebarUI : MonoBehaviour
{
	#region Monobehaviour

	private void OnEnable()
	{
		SingletonSO<GlobalRef>.I.timeElapsedNormal.Changed.Register(this.TimeElapsedNormalChanged);
	}

	private void OnDisable()
	{
		SingletonSO<GlobalRef>.I.timeElapsedNormal.Changed.Unregister(this.TimeElapsedNormalChanged);
	}

	#endregion

	#region Private

	private void TimeElapsedNormalChanged(float value)
	{
		// Fractions are floored: 125.9 s shows "02:05".
		int wholeSeconds = Mathf.FloorToInt(value);
		// Minutes are not capped, so 3725 s shows "62:05".
		int minutes = Mathf.FloorToInt(wholeSeconds / 60f);
		int seconds = wholeSeconds % 60;
		this.timerText.SetText($"{minutes:00}:{seconds:00}");
	}
	#region Serialize Fields

	[SerializeField]
	private TextMeshProUGUI timerText;
	[SerializeField]
	private TextMeshProUGUI scoreText;
	#endregion

	#region MonoBehaviours
	#endregion
	#region Methods
	#endregion

	#region Functions
	#endregion

	#region Event Handlers
	#endregion
	#endregion

	#region Public
	#region Event Handlers

	public void SetValueText(int value)
	{
		this.scoreText.SetText($"{value}");
	}

	#endregion
	#endregion
}
