// Stand-in for In-game Debug Console's DebugLogManager: the console component and its log window's visibility (nothing is drawn).
using UnityEngine;

namespace IngameDebugConsole
{
    public class DebugLogManager : MonoBehaviour
    {
        public static DebugLogManager Instance { get; private set; }
        public bool IsLogWindowVisible { get; private set; }

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        public void ShowLogWindow() => IsLogWindowVisible = true;
        public void HideLogWindow() => IsLogWindowVisible = false;
    }
}
