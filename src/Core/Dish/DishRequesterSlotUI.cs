/*
 * Shows one requested dish as an icon. The set methods record the dish, one display mode (plain,
 * any or forget) and a highlight flag, then call RefreshUI, which hides the slot for a null dish
 * or picks the sprite and material that match the mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Core.Dish
{
    public class DishRequesterSlotUI : MonoBehaviour
    {
        public FinalNode dish;
        public bool highlight;
        public bool isForgetDish;
        public bool isAnyDish;
        public Image image;

        /// <summary>
        /// A slot reactivated with a null dish hides its image here: the engine refuses SetActive
        /// while the object is being activated.
        /// </summary>
        void OnEnable()
        {
            if (dish != null) RefreshUI();
            else if (image) image.enabled = false;
        }

        public void SetAnyDish(FinalNode dish, bool highlight = false)
        {
            isForgetDish = false;
            isAnyDish = true;
            this.dish = dish;
            this.highlight = highlight;
            RefreshUI();
        }

        public void SetForgetDish(FinalNode dish)
        {
            isForgetDish = true;
            isAnyDish = false;
            this.dish = dish;
            highlight = false;
            RefreshUI();
        }

        public void SetDish(FinalNode dish, bool highlight = false)
        {
            isForgetDish = false;
            isAnyDish = false;
            this.dish = dish;
            this.highlight = highlight;
            RefreshUI();
        }

        public void ClearDish()
        {
            isForgetDish = false;
            isAnyDish = false;
            dish = null;
            RefreshUI();
        }

        public void RefreshUI()
        {
            if (dish == null)
            {
                // A null dish hides the whole slot object, not just the image.
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            if (image)
            {
                image.enabled = true;
                // Forget mode wins over any mode, and the dish's own sprite is used only when
                // neither flag is set; each set method leaves at most one flag true.
                image.sprite = isForgetDish ? SingletonSO<GlobalRef>.I.forgetDishSprite
                    : isAnyDish ? SingletonSO<GlobalRef>.I.anyDishSprite
                    : dish.sprite;
                if (highlight)
                {
                    image.material = SingletonSO<GlobalRef>.I.highlightMaterial;
                }
                else
                {
                    // A null material makes the Image use its default material, so a slot that was
                    // highlighted loses the effect on its next refresh.
                    image.material = null;
                }
            }
        }
    }
}
