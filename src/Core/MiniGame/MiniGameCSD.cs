/*
 * An ingredient-stacking minigame: for the chosen input, it builds a random recipe, makes one
 * button per distinct icon, and shows the stack the player builds. Every button press appends an
 * ingredient, redraws the recipe text and stack, and checks the stack against the recipe by icon.
 * The first wrong or extra ingredient fails at once, and a complete match succeeds with the input
 * index as the result.
 */
using System.Collections.Generic;
using System.Linq;
using MB_Scripts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

namespace Core.MiniGame
{
    public class MiniGameCSD : MiniGame
    {
        [System.Serializable]
        public class CSDIng
        {
            /// <summary>
            /// required ingredients always enter the recipe; replace makes the stack display
            /// restart from that ingredient.
            /// </summary>
            public bool required;
            public bool replace;
            public Sprite icon;
            public Sprite sprite;
            public LocalizedString name;
            public LocalizedString buttonName;
        }

        [System.Serializable]
        public class Ingredients
        {
            public List<CSDIng> list = new List<CSDIng>();
        }

        /// <summary>
        /// One ingredient list per input index; Play picks one of these lists.
        /// </summary>
        public List<Ingredients> ingredients = new List<Ingredients>();

        private List<CSDIng> recipes = new List<CSDIng>();
        private List<CSDIng> fillings = new List<CSDIng>();
        private List<CSDIng> displays = new List<CSDIng>();

        private List<CSDButton> buttons = new List<CSDButton>();

        public TMP_Text recipesUI;
        public Transform ingStack;
        public Transform buttonGroup;

        public List<CSDIng> selectedIngredients { get; private set; }

        public override int inputToOutputCount => 1;

        protected override void Play()
        {
            base.Play();
            selectedIngredients = ingredients[inputIndex].list;

            // Recipe order follows the list order; required items are always kept and every other
            // item is kept with a 50% chance. If nothing is kept, the first press fails.
            foreach (CSDIng ing in selectedIngredients)
                if (ing.required || Random.value < 0.5f)
                    recipes.Add(ing);

            List<CSDIng> uniqueButtonsList = new List<CSDIng>();
            foreach (CSDIng ing in selectedIngredients)
            {
                // Ingredients that share an icon share one button, and the first such ingredient
                // supplies its name and icon.
                if (!uniqueButtonsList.Exists(checkIng => (checkIng.icon == ing.icon)))
                {
                    uniqueButtonsList.Add(ing);
                }
            }

            buttons = ComponentUtil.GetComponentList<CSDButton>(buttonGroup, uniqueButtonsList.Count);
            for (int i = 0; i < uniqueButtonsList.Count; i++)
            {
                var button = buttons[i];
                var ing = uniqueButtonsList[i];

                button.buttonName = ing.buttonName;
                button.icon = ing.icon;

                // ing is declared inside the loop body, so each listener captures its own
                // ingredient.
                button.button.OnTriggered.AddListener( (_) => {
                    AddIng(ing);
                });
            }

            UpdateDisplay();
        }

        private void AddIng(CSDIng ing)
        {
            fillings.Add(ing);

            UpdateDisplay();
            CheckSuccess();
        }

        private void UpdateDisplay()
        {
            // Builds numbered lines, for example "1. name" and "2. name", one per recipe item.
            recipesUI.text = string.Join("\n", recipes.Select((ing, idx) => $"{idx + 1}. {ing.name}"));

            var last = fillings.FindLastIndex((ing) => ing.replace); // replace가 true인 가장 마지막 요소의 인덱스
            // Example: fillings [a, b(replace), c] give last = 1, so the stack shows [b, c]. With
            // no replace item, last is -1, and Skip on a negative count keeps the whole list.
            displays = fillings.Skip(last).ToList(); // last 인덱스 이후 요소 포함 새 리스트 생성

            var trsfs = ComponentUtil.GetComponentList<Transform>(ingStack, displays.Count);
            for (int i = 0; i < displays.Count; i++)
            {
                var trsf = trsfs[i];
                var ing = displays[i];

                // Each slot shows the ingredient's stacked sprite, not its button icon.
                trsf.GetComponentInChildren<Image>().sprite = ing.sprite;
            }
        }

        private void CheckSuccess()
        {
            // An extra ingredient beyond the recipe length fails at once.
            if (fillings.Count > recipes.Count)
            {
                InvokeFailure();
                return;
            }

            var allMatch = true;
            // Only the placed prefix is compared, and only by icon, so any ingredient sharing the
            // expected icon counts as correct.
            for (int i = 0; i < fillings.Count; i++)
            {
                if (fillings[i].icon != recipes[i].icon)
                {
                    allMatch = false;
                    break;
                }
            }

            if (!allMatch)
                InvokeFailure();
            else if (fillings.Count == recipes.Count)
                DelayInvokeSuccess(inputIndex, 0.3f);
        }
    }
}
