/*
 * Runs a two-step atole mini-game: the player first picks a flavour, then alternates between two
 * bash buttons to stir until a fill bar passes full. Play shows step 0, empties the bar and hooks
 * each flavour choice to ChooseIngredient followed by NextStep. It also hooks each bash button to
 * BashButtonClicked. Each press flips which button is active, animates the spoon and adds
 * progressStep to the bar, while Update drains the bar by progressDecay per second during step 1.
 * Success is reported with the chosen flavour's index.
 */
using System.Collections.Generic;

using DG.Tweening;

using MB_Scripts;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Core.MiniGame
{
    public class MiniGameAtole : MiniGame
    {
        [SerializeField] GameObject[] steps = null;
        public List<I2.Loc.LocalizedString> prompts = new List<I2.Loc.LocalizedString>();
        public List<TextWithWordObject> flavorChoices = new List<TextWithWordObject>();
        [SerializeField] float progressStep = 0.2f;
        [SerializeField] float progressDecay = 5f;
        [SerializeField] Sprite[] atoleSprites = null;
        [SerializeField] Image atoleImage = null;
        [SerializeField] SpriteState[] atoles = null;
        [SerializeField] SpriteState cupImage = null;
        [SerializeField] RectTransform bashFill = null;
        [SerializeField] ButtonKeyObject[] bashButtons = null;
        [SerializeField] Image spoonImage = null;
        [SerializeField] Transform spoonTargetA = null;
        [SerializeField] Transform spoonTargetB = null;
        [SerializeField] float jumpPower = 0f;
        [SerializeField] TextMeshProUGUI promptText = null;
        private int _currentStep = 0;
        private int _selectedAtole;
        private int _bashCurrent;
        private float _bashFillAmount;
        private Sequence _stirSequence;

        protected override void Play()
        {
            base.Play();
            _currentStep = 0;
            steps[_currentStep].gameObject.SetActive(true);

            Vector2 anchorMax = bashFill.anchorMax;
            anchorMax.x = 0;
            bashFill.anchorMax = anchorMax;

            for (int i = 0; i < flavorChoices.Count; i++)
            {
                // Copies the loop variable so that each listener captures its own index.
                int idx = i;
                flavorChoices[idx].OnTriggered.AddListener((_) =>
                {
                    ChooseIngredient(idx);
                    NextStep();
                });
            }
            foreach (ButtonKeyObject button in bashButtons)
            {
                button.OnKeyPressed.AddListener(BashButtonClicked);
            }
            UpdateBashButton();
            UpdateStepDisplay();
        }

        public void NextStep()
        {
            _currentStep++;
            UpdateStepDisplay();
            OnMiniGameNextStep.Invoke();
        }
        public void UpdateStepDisplay()
        {
            foreach (GameObject step in steps)
            {
                step.gameObject.SetActive(false);
            }
            steps[_currentStep].SetActive(true);
            // prompts is indexed by step, so it needs at least as many entries as the number of
            // steps reached.
            promptText.GetComponent<I2.Loc.Localize>().SetTerm(prompts[_currentStep].mTerm);
        }

        public void Stir()
        {
            // Presses after the timer has stopped, including during the success delay, do nothing.
            if (!isRunning) { return; }
            // The spoon jumps to B when the flag is 0 and to A when it is 1, so alternating
            // presses swing it back and forth.
            Transform target = (_bashCurrent == 0 ? spoonTargetB : spoonTargetA);
            _stirSequence = DOTween.Sequence().SetLink(gameObject);
            _stirSequence.Join(spoonImage.transform.DOLocalJump(target.localPosition, jumpPower, 1, 0.25f).SetLink(spoonImage.gameObject));
            // While the jump plays, the chosen atole shows state 1 or 2 depending on the button,
            // and the spoon flips to face its direction. The atole returns to state 0 when the
            // jump ends.
            _stirSequence.OnPlay(() =>
            {
                atoles[_selectedAtole].State = _bashCurrent + 1;
                int rotatorTarget = target == spoonTargetA ? 0 : 180;
                spoonImage.transform.DOLocalRotate(new Vector3(0, rotatorTarget), 0.2f).From(new Vector3(0, (rotatorTarget == 180 ? 0 : 180))).SetLink(spoonImage.gameObject);
            }).OnComplete(() =>
            {
                atoles[_selectedAtole].State = 0;
            });

            _bashFillAmount += progressStep;
            Vector2 anchorMax = bashFill.anchorMax;
            anchorMax.x = _bashFillAmount;
            bashFill.anchorMax = anchorMax;
            SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.Stir);
        }
        public void ChangeAtoleSprite(int index)
        {
            atoleImage.sprite = atoleSprites[index];
        }

        public void ChooseIngredient(int index)
        {
            _selectedAtole = index;
            atoleImage.gameObject.SetActive(false);
            atoles[index].gameObject.SetActive(true);
            cupImage.gameObject.SetActive(true);
            cupImage.State = index;
        }
        public void BashButtonClicked()
        {
            // Toggles between 0 and 1 before enabling the other button, so the player must
            // alternate buttons to keep stirring.
            _bashCurrent = 1 - _bashCurrent;
            UpdateBashButton();
            Stir();
        }
        public void UpdateBashButton()
        {
            bashButtons[1 - _bashCurrent].SetReceiveInput(false); //inverse because while starts with 0 scince the button pressed will be flip, it will be 1
            bashButtons[_bashCurrent].SetReceiveInput(true);
        }
        protected override void Update()
        {
            base.Update();
            if (!isRunning) { return; }
            // Only the stirring step drains the bar, and the player must out-press the drain. With
            // the defaults of 0.2 per press and 5 per second, that takes more than 25 presses a
            // second.
            if (_currentStep == 1)
            {
                if (_bashFillAmount <= 0) { return; }
                _bashFillAmount -= Time.deltaTime * progressDecay;
                Vector2 anchorMax = bashFill.anchorMax;
                anchorMax.x = _bashFillAmount;
                bashFill.anchorMax = anchorMax;
                // Success stops the timer, so isRunning turns false and this branch is not reached
                // again on later frames.
                if (_bashFillAmount > 1)
                {
                    foreach (ButtonKeyObject button in bashButtons)
                    {
                        button.SetReceiveInput(false);
                    }
                    DelayInvokeSuccess(_selectedAtole);
                }
            }
        }
    }
}
