using UnityEngine;

namespace MB_Scripts.UI
{
	/// <summary>
	/// Registers for caps-lock and setting changes once; the didAwake guard keeps a second Awake
	/// call from adding duplicate listeners.
	/// </summary>
	public class CapslockIndicatorUI : MonoBehaviour, IAlwaysAwake
	{
		public bool didAwake { get; private set; } = false;

		public void Awake()
		{
			if (didAwake) return;
			didAwake = true;
			TryAwake();
		}

		public void TryAwake()
		{
			SingletonMB<CapsLockDetector>.I.OnCapsLockChange.AddListener((_) => CapsLockChangeHandler());
			CapsLockChangeHandler();
			SingletonSO<SettingManager>.I.enableCapslockIndicator.Changed.Register(_ => CapsLockChangeHandler());
		}

		private void CapsLockChangeHandler()
		{
			// Shown only while caps lock is on and the indicator setting is enabled.
			gameObject.SetActive(SingletonMB<CapsLockDetector>.I.CapsLock
				&& SingletonSO<SettingManager>.I.enableCapslockIndicator.Value);
		}
	}
}
