/*
 * Settings panel that wires its word buttons to save reset, tutorial reset and Twitch connect or
 * logout, and chains its visible options for keyboard navigation. When an option becomes
 * highlighted, every option's button key is disabled. Then only its direct neighbours get the Up
 * and Down arrow keys and are unhighlighted, so navigation moves one option at a time. Disabling
 * the panel raises OnClosed.
 */
using System;
using System.Linq;
using UnityAtoms;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace MB_Scripts.UI
{
	public class SettingsUI : MonoBehaviour
	{
		public UnityEvent OnClosed = new UnityEvent();

		[SerializeField] private SettingOptionUI[] options;
		public TextWithWordObject resetButton;
		public TextWithWordObject connectTwitch;
		public TextWithWordObject logoutTwitch;
		public TextWithWordObject resetTutorialButton;
		void Start()
		{
			connectTwitch.OnTriggered.AddListener(OnConnectTwitchTriggered);
			logoutTwitch.OnTriggered.AddListener(OnLogoutTwitchTriggered);
			resetTutorialButton.OnTriggered.AddListener(OnResetTutorialTriggered);
			
			// Only options active at Start join the chain, and the indices below refer to this
			// filtered array.
			var activeOptions = options.Where(x => x.gameObject.activeSelf).ToArray();
			for (int i = 0; i < activeOptions.Length; i++)
			{
				// Copies the loop variable so each lambda keeps its own index instead of the final
				// value of i.
				var index = i;
				activeOptions[i].onHighlighted.AddListener(highlighted =>
				{
					if (highlighted == false) return;
					foreach (SettingOptionUI option in activeOptions)
						option.SetButtonKeyEnabled(false);
					// Example: with three options, highlighting index 1 gives option 0 the Up key
					// and option 2 the Down key. Highlighting index 0 gives only option 1 the Down
					// key.
					if (index > 0)
					{
						activeOptions[index - 1].SetButtonKey(Key.UpArrow);
						activeOptions[index - 1].Highlight(false);
					}

					if (index < activeOptions.Length - 1)
					{
						activeOptions[index + 1].SetButtonKey(Key.DownArrow);
						activeOptions[index + 1].Highlight(false);
					}
				});
			}

			for (int i = 0; i < activeOptions.Length; i++)
				activeOptions[i].Highlight(i == 0);

			resetButton.OnTriggered.AddListener(OnResetButtonTriggered);
		}

		private void OnDestroy()
		{
			resetButton.OnTriggered.RemoveListener(OnResetButtonTriggered);
			connectTwitch.OnTriggered.RemoveListener(OnConnectTwitchTriggered);
			logoutTwitch.OnTriggered.RemoveListener(OnLogoutTwitchTriggered);
			resetTutorialButton.OnTriggered.RemoveListener(OnResetTutorialTriggered);
		}

		private void OnDisable()
		{
			OnClosed?.Invoke();
		}

		private void OnResetButtonTriggered(int index)
		{
			SingletonSO<SavingManager>.I.Delete();
		}


		void OnConnectTwitchTriggered(int index)
		{
			SingletonMB<TwitchIntegrationManager>.I.Connect();
		}

		void OnLogoutTwitchTriggered(int index)
		{
			SingletonMB<TwitchIntegrationManager>.I.Logout();
		}

		private void OnResetTutorialTriggered(int index)
		{
			try
			{
				// An exception while clearing is only logged and is not passed on to the trigger.
				SingletonSO<SavingManager>.I.saveData.TutorialIsDones.Clear();
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}
		}

		[Serializable]
		public struct SettingControl
		{
			public FloatReference variable;
			public RectTransform transform;
			public string controlName;
		}
	}
}
