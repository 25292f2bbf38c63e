/*
 * Shows recipe progress as two images: the left one holds the current ingredient or combined
 * result, and the right one brings in the next ingredient. Show and Hide pop the whole object in
 * and out with scale tweens. Play(left) starts a sequence, and Play(right, result) animates the
 * right image into the left one and then swaps in the result. Both Play overloads pass their steps
 * through one shared queue.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Dish
{
    public class RecipeVisualizer : MonoBehaviour
    {
        public Image leftImage, rightImage;
        AsyncQueue queue = new AsyncQueue();
        /// <summary>
        /// Captured in Awake and written back after each merge animation, which moves the right
        /// image and fades both images.
        /// </summary>
        Vector3 originalLeftPos;
        Color originalLeftColor;
        Vector3 originalRightPos;
        Color originalRightColor;
        Tween hideTween;

        void Awake()
        {
            leftImage.enabled = false;
            leftImage.sprite = null;
            rightImage.enabled = false;
            rightImage.sprite = null;
            originalLeftPos = leftImage.transform.localPosition;
            originalLeftColor = leftImage.color;
            originalRightPos = rightImage.transform.localPosition;
            originalRightColor = rightImage.color;
        }

        public void Show()
        {
            // Already visible: returning early avoids replaying the pop-in scale tween. A shrink
            // still running from Hide is stopped instead, or its end would deactivate the object.
            if (gameObject.activeSelf && !hideTween.IsActive())
                return;
            hideTween?.Kill();
            leftImage.enabled = false;
            rightImage.enabled = false;
            gameObject.SetActive(true);
            transform.DOScale(1, 0.1f).From(0).SetLink(gameObject);
        }

        public void Hide()
        {
            if (!gameObject.activeSelf)
                return;
            leftImage.enabled = false;
            rightImage.enabled = false;
            // Kept so that Show can kill this shrink; a killed tween never reaches OnComplete, so
            // the object then stays active.
            hideTween = transform.DOScale(0, 0.3f).From(1).SetLink(gameObject)
                .OnComplete(() =>
                {
                    gameObject.SetActive(false);
                    // Put back to full scale so the object is not left at zero scale while it is
                    // inactive.
                    transform.localScale = Vector3.one;
                });
        }

        /// <summary>
        /// Starts a recipe: the left image shows the first ingredient on its own and the right
        /// image is cleared.
        /// </summary>
        public async UniTask Play(Sprite left)
        {
            await queue.Queue(async () =>
            {
                leftImage.enabled = true;
                leftImage.sprite = left;
                rightImage.enabled = false;
                rightImage.sprite = null;
                await UniTask.CompletedTask;
            });
        }

        public async UniTask Play(Sprite right, Sprite result)
        {
            await queue.Queue(async () =>
            {
                rightImage.enabled = true;
                rightImage.sprite = right;

                // After a 0.1 s pause, the right image slides to the left image's world position
                // while both images fade to alpha 0.3, all over 0.3 s.
                await DOTween.Sequence()
                    .Join(rightImage.transform.DOMove(leftImage.transform.position, 0.3f))
                    .Join(rightImage.DOFade(0.3f, 0.3f))
                    .Join(leftImage.DOFade(0.3f, 0.3f))
                    .PrependInterval(0.1f)
                    .SetLink(gameObject)
                    .ToUniTask();

                // Undoes the tween's moves and fades so that the next merge starts from the layout
                // captured in Awake.
                leftImage.transform.localPosition = originalLeftPos;
                leftImage.color = originalLeftColor;
                rightImage.transform.localPosition = originalRightPos;
                rightImage.color = originalRightColor;

                rightImage.enabled = false;
                rightImage.sprite = null;

                // The result takes over the left slot, ready to be merged with the next
                // ingredient.
                leftImage.enabled = true;
                leftImage.sprite = result;

                await UniTask.Delay(TimeSpan.FromSeconds(0.1f));
            });
        }
    }
}
