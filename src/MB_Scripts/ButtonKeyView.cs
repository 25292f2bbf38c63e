/*
 * Draws a ButtonKeyObject's state. It dims the canvas group when its BoolController is false,
 * swaps normal and pressed sprites, and shows the key label from KeyDisplayLibrary. It also plays
 * a sound effect on each press. RefreshUI runs on every state change of the key object and on
 * every keyboard layout change, so the label follows the current layout.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using UnityEngine.InputSystem;

namespace MB_Scripts
{
    [RequireComponent(typeof(ButtonKeyObject))]
    public class ButtonKeyView : MonoBehaviour
    {
        [SerializeField]
        CanvasGroup group;
        [SerializeField]
        TextMeshProUGUI keyText;
        [SerializeField]
        Image button;
        [SerializeField]
        Sprite normalSprite;
        [SerializeField]
        Sprite pressedSprite;

        public FMODUnity.EventReference sfxPress;

        ButtonKeyObject buttonKeyObject => GetComponent<ButtonKeyObject>();

        void OnEnable()
        {
            buttonKeyObject.OnKeyPressed.AddListener(OnKeyPressHandler);
            // Listeners are added on enable and removed on disable. The RefreshUI call right after
            // makes the view match the state straight away instead of waiting for the next event.
            buttonKeyObject.OnStateChanged.AddListener(RefreshUI);
            SingletonMB<KeyboardLayout>.I.onLayoutChanged.AddListener(RefreshUI);
            RefreshUI();
        }
        void OnDisable()
        {
            buttonKeyObject.OnKeyPressed.RemoveListener(OnKeyPressHandler);
            buttonKeyObject.OnStateChanged.RemoveListener(RefreshUI);
            SingletonMB<KeyboardLayout>.I.onLayoutChanged.RemoveListener(RefreshUI);
        }


        void OnKeyPressHandler()
        {
            SingletonSO<AudioManager2>.I.PlaySFX(sfxPress);
        }

        public void RefreshUI()
        {
            // The BoolController value picks the alpha: full opacity when true, 0.3 when false.
            if (GetComponent<BoolController>().value)
            {
                group.alpha = 1;
            }
            else
            {
                group.alpha = 0.3f;
            }
            // The button image and the text are optional. A null reference skips that part.
            if (button != null)
            {
                if (buttonKeyObject.isPressed)
                {
                    button.sprite = pressedSprite;
                }
                else
                {
                    button.sprite = normalSprite;
                }
            }
            // Key.None leaves whatever text was there before.
            if (keyText != null && buttonKeyObject.keyCode != Key.None)
            {
                keyText.text = GetTextDisplay(buttonKeyObject.keyCode);
            }
        }
        
        public string GetTextDisplay(Key keyCode)
        {
            return SingletonSO<KeyDisplayLibrary>.I.GetDisplay(keyCode);
        }
    }
}
