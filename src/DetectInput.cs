/*
 * Logs each character typed on the current keyboard, delivered through the Input System's
 * onTextInput event subscribed in Start.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class DetectInput : MonoBehaviour
{
    private void Start()
    {
        // Logs each typed character; unsubscribed on destroy.
        Keyboard.current.onTextInput += OnTextInput;

    }

    private void OnTextInput(char character)
    {
        Debug.Log(character);
    }

    private void OnDestroy()
    {
        Keyboard.current.onTextInput -= OnTextInput;
    }

}
