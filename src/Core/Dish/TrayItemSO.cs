/*
 * Base asset type for tray items, holding a display name, a sprite and a text generator.
 */
using UnityEngine;

namespace Core.Dish
{
    public abstract class TrayItemSO : ScriptableObject
    {
        [SerializeField] string itemName;
        [SerializeField] Sprite sprite;
        [SerializeReference] public Words.Generator.ITextGenerator textGenerator;

        public string GetItemName()
        {
            // Falls back to the asset's own name when no display name is set.
            return string.IsNullOrEmpty(itemName) ? name : itemName;
        }

        public Sprite GetSprite()
        {
            return sprite;
        }

        protected TrayItemSO()
        {
        }
    }
}
