using UnityEngine;
using UnityEngine.InputSystem;

public class DetectInput : MonoBehaviour
{
    private void Start()
    {
        // Logs each typed character; unsubscribed on destroy.
        Keyboard.current.onTextInput += OnTextInput;

    }

    private void OnTextInput(char obj)
    {
        Debug.Log(obj);
    }

    private void OnDestroy()
    {
        Keyboard.current.onTextInput -= OnTextInput;
    }

}
