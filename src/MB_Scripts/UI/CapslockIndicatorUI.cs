/*
 * Shows this object only while Caps Lock is on and the indicator setting is enabled. It
 * re-evaluates on either a Caps Lock change or a setting change.
 */
using UnityEngine;

namespace MB_Scripts.UI
{
	public class CapslockIndicatorUI : MonoBehaviour, IAlwaysAwake
	{
		public bool didAwake { get; private set; } = false;

		public void Awake()
		{
			// The guard keeps the listeners from being added twice if Awake runs more than once.
			if (didAwake) return;
			didAwake = true;
			TryAwake();
		}

		public void TryAwake()
		{
			SingletonMB<CapsLockDetector>.I.OnCapsLockChange.AddListener(CapsLockChanged);
			// Applies the current state at once instead of waiting for the first change event.
			CapsLockChangeHandler();
			SingletonSO<SettingManager>.I.enableCapslockIndicator.Changed.Register(CapsLockChanged);
		}

		private void OnDestroy()
		{
			SingletonMB<CapsLockDetector>.EI?.OnCapsLockChange.RemoveListener(CapsLockChanged);
			SingletonSO<SettingManager>.I.enableCapslockIndicator.Changed.Unregister(CapsLockChanged);
		}

		private void CapsLockChanged(bool _) => CapsLockChangeHandler();

		private void CapsLockChangeHandler()
		{
			// Deactivating itself does not remove the listeners, so a later change can show it
			// again.
			gameObject.SetActive(SingletonMB<CapsLockDetector>.I.CapsLock
				&& SingletonSO<SettingManager>.I.enableCapslockIndicator.Value);
		}
	}
}
