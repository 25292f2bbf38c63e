/*
 * Connects the cutscene controls to the story flow. The continue button only receives input while
 * StoryManager signals that it is waiting for input. Releasing the continue button raises a
 * CutsceneContinueEvent on the event bus, and triggering the skip word raises a CutsceneSkipEvent.
 * Every subscription made in Awake is removed again in OnDestroy.
 */
using MB_Scripts;
using RS.Util;
using UnityEngine;

public class CutsceneHUD : MonoBehaviour
{
	#region Monobehaviour
	
	#endregion

	#region Private
	#region Serialize Fields

	[SerializeField]
	private ButtonKeyObject continueButton;

	[SerializeField]
	private TextWithWordObject skipWordObject;
	#endregion

	#region MonoBehaviours
	private void Awake()
	{
		StoryManager.I.OnStartWaitInput.AddListener(OnStartWaitInput);
		StoryManager.I.OnStopWaitInput.AddListener(OnStopWaitInput);

		this.continueButton.OnKeyReleased.AddListener(() =>
		{
			EventBus<CutsceneContinueEvent>.Raise(default);
		});

		this.skipWordObject.OnTriggered.AddListener((_) =>
		{
			EventBus<CutsceneSkipEvent>.Raise(default);
		});
		
		// The continue button starts out ignoring input until the first start-wait signal arrives.
		this.OnStopWaitInput();
	}

	private void OnDestroy()
	{
		StoryManager.I.OnStartWaitInput.RemoveListener(OnStartWaitInput);
		StoryManager.I.OnStopWaitInput.RemoveListener(OnStopWaitInput);

		this.continueButton.OnKeyReleased.RemoveAllListeners();
		this.skipWordObject.OnTriggered.RemoveAllListeners();
	}

	#endregion
	#region Methods
	#endregion

	#region Functions
	#endregion

	#region Event Handlers
	private void OnStartWaitInput()
	{
		this.continueButton.SetReceiveInput(true);
	}

	private void OnStopWaitInput()
	{
		this.continueButton.SetReceiveInput(false);
	}
	#endregion

	#endregion
}
