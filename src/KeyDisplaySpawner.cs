/*
 * Spawns a KeyDisplayPopUp for each printable character typed on the current keyboard and mirrors
 * the active IME composition string into a text field. Keyboard callbacks are subscribed in
 * OnEnable and removed in OnDisable. The composition text is cleared at both points, so no stale
 * text is left showing.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

public class KeyDisplaySpawner : MonoBehaviour
{
    /// <summary>
    /// A static list of non-character keys such as modifiers, navigation and function keys.
    /// </summary>
    public static List<Key> TrackKeys = new List<Key>()
    {
        Key.CapsLock,
        Key.LeftCtrl,
        Key.RightCtrl,
        Key.LeftShift,
        Key.RightShift,
        Key.LeftAlt,
        Key.RightAlt,
        Key.LeftMeta,
        Key.RightMeta,
        Key.Space,
        Key.Tab,
        Key.Enter,
        Key.Backspace,
        Key.UpArrow,
        Key.Escape,
        Key.Backspace,
        Key.UpArrow,
        Key.DownArrow,
        Key.LeftArrow,
        Key.RightArrow,
        Key.NumLock,
        Key.Delete,
        Key.PageUp,
        Key.PageDown,
        Key.Insert,
        Key.Home,
        Key.End,
        Key.PrintScreen,
        Key.F1,
        Key.F2,
        Key.F3,
        Key.F4,
        Key.F5,
        Key.F6,
        Key.F7,
        Key.F8,
        Key.F9,
        Key.F10,
        Key.F11,
        Key.F12
    };

    public TMP_Text imeDisplay;
    
    private void OnEnable()
    {
        imeDisplay.text = "";
        
        // Events on whichever keyboard is current at enable time; OnDisable unsubscribes from
        // Keyboard.current again.
        Keyboard.current.onTextInput += TextInputHandler;
        Keyboard.current.onIMECompositionChange += IMECompositionChangeHandler;
    }
    
    private void OnDisable()
    {
        imeDisplay.text = "";
        
        Keyboard.current.onTextInput -= TextInputHandler;
        Keyboard.current.onIMECompositionChange -= IMECompositionChangeHandler;
    }

    private void Update()
    {
    }
    
    private void TextInputHandler(char ch)
    {
        DisplayPopUp(ch);
    }
    
    private void IMECompositionChangeHandler(IMECompositionString imeString)
    {
        // Shows the in-progress IME composition, which is not yet committed as text input.
        imeDisplay.text = imeString.ToString();
    }

    private void DisplayPopUp(string str)
    {
        KeyDisplayPopUp.Spawn(str, transform);
    }
    
    private void DisplayPopUp(char ch)
    {
        // Only letters, digits, symbols and punctuation spawn a popup; whitespace and control
        // characters such as space, tab or backspace are ignored.
        if (char.IsLetterOrDigit(ch) || char.IsSymbol(ch) || char.IsPunctuation(ch))
        {
            DisplayPopUp(ch.ToString());
        }
    }

    private void DisplayPopUp(Key key)
    {
        DisplayPopUp(SingletonSO<KeyDisplayLibrary>.I.GetDisplay(key));
    }
}
