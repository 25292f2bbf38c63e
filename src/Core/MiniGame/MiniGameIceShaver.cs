/*
 * Runs an ice-shaving mini-game in which two bash buttons must be pressed in turn. Each press
 * slides the ice to the opposite side, and every time the ice crosses the centre one shave is
 * added and the shaving animation moves forward. Play subscribes both buttons and enables only the
 * button that is expected next. Once the shave count reaches shaveCount, the game reports success.
 */
using DG.Tweening;
using I2.Loc;
using MB_Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace Core.MiniGame
{
    public class MiniGameIceShaver : MiniGame
    {
        [SerializeField] private LocalizedString prompt;
        [SerializeField] private ButtonKeyObject[] bashButtons;
        [SerializeField] private RectTransform iceTransform;
        [SerializeField] private Image finalIceImage;
        [SerializeField] private Animator iceAnimator;
        [SerializeField] private float anchorMax;
        [SerializeField] private float moveDuration;
        [SerializeField] private int shaveCount;

        private int _bashCurrent;
        private bool _iceOnRight;
        private int _bashFillAmount;

        protected override void Play()
        {
            base.Play();

            foreach (var bash in bashButtons)
            {
                bash.OnKeyPressed.AddListener(BashButtonClicked);
            }

            _bashFillAmount = 0;
            UpdateBashButton();
        }

        private void BashButtonClicked()
        {
            // Flips between 0 and 1 and is used as an array index, so bashButtons needs at least
            // two entries.
            _bashCurrent = 1 - _bashCurrent;
            UpdateBashButton();
            MoveIce();
        }

        private void MoveIce()
        {
            // Button index 1 sends the ice to +anchorMax and index 0 sends it to -anchorMax.
            float anchorMaxMove = _bashCurrent == 1 ? anchorMax : -anchorMax;
            iceTransform.DOAnchorPosX(anchorMaxMove, moveDuration).OnUpdate(() =>
            {
                float iceXPos = iceTransform.anchoredPosition.x;
                
                // True when the ice's current side disagrees with the flag. For example, with the
                // flag false the ice reaching x ≥ 0 flips it, so each crossing is counted once per
                // direction.
                if (_iceOnRight == (iceXPos < 0))
                {
                    _iceOnRight = !_iceOnRight;
                    AddShavedIce();
                }
            }).SetLink(gameObject);
        }

        private void AddShavedIce()
        {
            // Crossings that happen after the game has stopped running add nothing.
            if (!isRunning) return;
            
            _bashFillAmount++;

            // For example, with shaveCount 10, five shaves give 0.5, and the value never reaches
            // 1.
            float percentage = Mathf.Clamp((float)_bashFillAmount / shaveCount, 0, 0.9999f);
            DOTween.To(() => iceAnimator.GetFloat("Motion"), v => iceAnimator.SetFloat("Motion", v), percentage,
                moveDuration).SetLink(iceAnimator.gameObject);

            if (_bashFillAmount >= shaveCount)
            {
                DelayInvokeSuccess();
            }
        }

        private void UpdateBashButton()
        {
            bashButtons[1 - _bashCurrent].SetReceiveInput(false);
            bashButtons[_bashCurrent].SetReceiveInput(true);
        }
    }
}
