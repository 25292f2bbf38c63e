/*
 * A chopping step used by another minigame: after Initialize, a knife moves up and down without
 * stopping, and each chop marks every still-uncut slice near the knife's height as cut. Chop
 * pauses the knife and blocks input while a short press-down and release scale animation plays.
 * When every slice is cut, the knife is hidden and OnChoppingComplete fires with true.
 * DeInitialize removes the chop listener and kills the knife tween.
 */
using DG.Tweening;
using I2.Loc;
using MB_Scripts;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Core.MiniGame
{
    public class MiniGameChoppingPart : MonoBehaviour
    {
        [SerializeField] private RectTransform knifeTransform;
        [SerializeField] private SpriteState[] slicedSprites;
        [SerializeField] private ButtonKeyObject chopButton;
        /// <summary>
        /// speed is in anchored units per second because the tween is speed-based; extraRange is
        /// the half-height of the hit window around each slice.
        /// </summary>
        [SerializeField] private float speed = 500;
        [SerializeField] private float extraRange = 40;
        [SerializeField] private float yLimit = 180;
        [SerializeField] private float choppingDuration = 0.2f;

        public UnityEvent<bool> OnChoppingComplete;

        private Tween _tween;

        private void OnDestroy()
        {
            chopButton.OnKeyPressed.RemoveListener(Chop);
        }

        private async void Chop()
        {
            // Input stays off and the knife stays paused until the animation ends, so a chop
            // cannot overlap another.
            chopButton.SetReceiveInput(false);
            _tween?.Pause();
            await knifeTransform.DOScale(0.8f, choppingDuration / 2)
                .SetLink(knifeTransform.gameObject)
                .AsyncWaitForCompletion();

            foreach (SpriteState slicedSprite in slicedSprites)
            {
                // Only uncut slices (state 0) are tested, and one chop can cut several slices
                // whose windows contain the knife.
                if (slicedSprite.State == 0)
                {
                    var spriteYPos = slicedSprite.GetComponent<RectTransform>().anchoredPosition.y;
                    var knifeYPos = knifeTransform.anchoredPosition.y;
                    float yPos = spriteYPos + extraRange;
                    float yNeg = spriteYPos - extraRange;

                    // Example: a slice at y 50 with extraRange 40 is cut when the knife is between
                    // y 10 and 90.
                    if (knifeYPos >= yNeg && knifeYPos <= yPos)
                    {
                        slicedSprite.SetLast();
                    }
                }
            }

            await knifeTransform.DOScale(1, choppingDuration / 2).AsyncWaitForCompletion();
            // A slice counts as cut once its state is above 0.
            if (slicedSprites.All(x => x.State > 0))
            {
                knifeTransform.gameObject.SetActive(false);
                OnChoppingComplete?.Invoke(true);
            }
            else
            {
                chopButton.SetReceiveInput(true);
                _tween?.Play();
            }
        }

        public void Initialize()
        {
            gameObject.SetActive(true);
            chopButton.OnKeyPressed.AddListener(Chop);
            // Moves the knife linearly between -yLimit and yLimit and back, forever; SetLink stops
            // the tween along with the knife object.
            _tween = knifeTransform
                .DOAnchorPosY(yLimit, speed)
                .SetSpeedBased(true)
                .From(new Vector2(0, -yLimit))
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Yoyo)
                .SetLink(knifeTransform.gameObject);
        }

        public void DeInitialize()
        {
            chopButton.OnKeyPressed.RemoveListener(Chop);
            _tween.Kill();
        }
    }
}
