/*
 * Scene singleton that subscribes to the global isPaused atom's change event while enabled and
 * passes it the current value on enable.
 */
using UnityAtoms.BaseAtoms;
using UnityEngine;

public class PauseListener : SingletonSceneMB<PauseListener>
{
	BoolEvent isPausedChanged;

	/// <summary>
	/// OnEnable registers on this event, so the singleton must be awakened before it is enabled.
	/// </summary>
	protected override void SingletonAwakened()
	{
		isPausedChanged = SingletonSO<GlobalRef>.I.isPaused.Changed;
	}

	void OnEnable()
	{
		isPausedChanged.Register(OnPauseChanged);
		// Calls the handler once so it starts from the current pause state.
		OnPauseChanged(SingletonSO<GlobalRef>.I.isPaused.Value);
	}

	void OnDisable()
	{
		isPausedChanged.Unregister(OnPauseChanged);
	}

	void OnPauseChanged(bool value)
	{

	}
}
