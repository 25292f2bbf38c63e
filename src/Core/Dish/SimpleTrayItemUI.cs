/*
 * Draws a tray item either as a fixed sprite or through an animator controller.
 */
using UnityEngine;

namespace Core.Dish
{
    public class SimpleTrayItemUI : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private Animator animator;

        public void Setup(Sprite sprite)
        {
            // Any controller is removed first, so the assigned static sprite is what shows.
            if (animator) animator.runtimeAnimatorController = null;
            spriteRenderer.sprite = sprite;
        }

        public void Setup(RuntimeAnimatorController controller)
        {
            if (animator) animator.runtimeAnimatorController = controller;
        }
    }
}
