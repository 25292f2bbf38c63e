/*
 * Links the back button's input control to the parent mini-game's control, turns a back press into
 * a failure unless the cooking manager's retry flag is set, and each frame sets the timer fill's
 * right anchor to the mini-game's ProgressCountdown.
 */
using MB_Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace Core.MiniGame
{
    public class MiniGameHeaderUI : MonoBehaviour
    {
        public ButtonKeyObject backButton;
        public RectTransform timerFill;

        /// <summary>
        /// Looked up again on every access, so it follows whichever MiniGame is above this object.
        /// </summary>
        private Core.MiniGame.MiniGame miniGame
        {
            get { return GetComponentInParent<Core.MiniGame.MiniGame>(); }
        } 
        
        private void Awake()
        {
            backButton.receiveInputController.AddLink(miniGame.receiveInputController);
            backButton.OnKeyPressed.AddListener(OnBackButtonPressed);
        }

        private void OnBackButtonPressed()
        {
            if (!SingletonMB<CookingManager>.I.retryMiniGame)
            {
                miniGame.InvokeFailure();
            }
        }

        private void Update()
        {
            if(!miniGame) return;
            
            Vector2 anchorMax = timerFill.anchorMax;
            anchorMax.x = miniGame.ProgressCountdown;
            timerFill.anchorMax = anchorMax;
        }
    }
}
