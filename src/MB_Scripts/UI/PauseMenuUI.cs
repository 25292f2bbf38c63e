/*
 * Pause menu that opens and closes the settings and wiki panels with a bouncing DOTween scale and
 * UI sounds. Opening a panel stops input to the close key and to every WordObject and
 * TextWithWordObject collected at awake, so typing reaches only the open panel. Closing restores
 * the close key at once, but restores word input only after the shrink tween completes. The
 * settings panel can also start its own close, because its OnClosed event is wired to
 * CloseSetting.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;


namespace MB_Scripts.UI
{
	public class PauseMenuUI : SingletonSceneMB<PauseMenuUI>
	{
		public UnityEvent OnClosed = new UnityEvent();

		[SerializeField] ButtonKeyObject closeKey; 
		[SerializeField] SettingsUI settingsMenu;
		[SerializeField] WikiUI wikiMenu;
		[SerializeField] private UnityEvent onSettingOpened;
		[SerializeField] private UnityEvent onSettingClosed;

		private Core.Words.WordObject[] _wordObjects;
		private TextWithWordObject[] _textObjects;

		protected override void SingletonAwakened()
		{
			// GetComponentsInChildren without includeInactive skips children that are inactive at
			// this moment, so those never get their input toggled.
			_wordObjects = GetComponentsInChildren<Core.Words.WordObject>();
			_textObjects = GetComponentsInChildren<TextWithWordObject>();
			// SettingsUI raises OnClosed from OnDisable, so any deactivation of the panel routes
			// here.
			settingsMenu.OnClosed.AddListener(CloseSetting);
		}

		public void Close()
		{
			OnClosed.Invoke();
		}

		public void OpenSetting()
		{
			closeKey.SetReceiveInput(false);
			SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.UI.OpenUI);
			settingsMenu.gameObject.SetActive(true);
			// Passing true to From snaps the panel to zero scale immediately, before the first
			// frame. SetLink kills the tween if the panel is destroyed.
			settingsMenu.transform.DOScale(new Vector3(1.00f, 1.00f, 1.00f), 0.5f)
				.From(Vector3.zero, true)
				.SetEase(Ease.OutBounce)
				.SetLink(settingsMenu.gameObject)
				.OnComplete(()=> {
					onSettingOpened?.Invoke();
				});
			foreach (Core.Words.WordObject wordObject in _wordObjects)
			{
				wordObject.ReceiveInput = false;
			}

			foreach (var textWithWordObject in _textObjects)
			{
				textWithWordObject.SetReceiveInput(false);
			}
		}
		
		public void CloseSetting()
		{
			// Already closed: the panel's own deactivation below reports it closed again.
			if (!settingsMenu.gameObject.activeSelf) return;
			// The close key gets input back right away, while the word objects wait until the
			// panel has shrunk.
			closeKey.SetReceiveInput(true);
			SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.UI.CloseUI);
			settingsMenu.transform.DOScale(new Vector3(0.00f, 0.00f, 0.00f), 0.5f)
				.SetEase(Ease.InBounce)
				.SetLink(settingsMenu.gameObject)
				.OnComplete(() =>
				{
					onSettingClosed?.Invoke();
					// Deactivating triggers SettingsUI.OnDisable, which invokes OnClosed and so
					// calls this method again, which then returns at once.
					settingsMenu.gameObject.SetActive(false);
					foreach (Core.Words.WordObject wordObject in _wordObjects)
					{
						wordObject.ReceiveInput = true;
					}

					foreach (var textWithWordObject in _textObjects)
					{
						textWithWordObject.SetReceiveInput(true);
					}
				});
		}

		public void OpenWiki()
		{
			closeKey.SetReceiveInput(false);
			SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.UI.OpenUI);
			wikiMenu.gameObject.SetActive(true);
			wikiMenu.transform.DOScale(new Vector3(1.00f, 1.00f, 1.00f), 0.5f)
				.From(Vector3.zero, true)
				.SetEase(Ease.OutBounce)
				.SetLink(wikiMenu.gameObject);
			// Same input lockout as OpenSetting, but no completion event is raised for the wiki.
			foreach (Core.Words.WordObject wordObject in _wordObjects)
			{
				wordObject.ReceiveInput = false;
			}

			foreach (var textWithWordObject in _textObjects)
			{
				textWithWordObject.SetReceiveInput(false);
			}
		}

		public void CloseWiki()
		{
			closeKey.SetReceiveInput(true);
			SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.UI.CloseUI);
			wikiMenu.transform.DOScale(new Vector3(0.00f, 0.00f, 0.00f), 0.5f)
				.SetEase(Ease.InBounce)
				.SetLink(wikiMenu.gameObject)
				.OnComplete(() =>
				{
					wikiMenu.gameObject.SetActive(false);
					foreach (Core.Words.WordObject wordObject in _wordObjects)
					{
						wordObject.ReceiveInput = true;
					}

					foreach (var textWithWordObject in _textObjects)
					{
						textWithWordObject.SetReceiveInput(true);
					}
				});
		}
	}
}
