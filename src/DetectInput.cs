using UnityEngine;
using UnityEngine.InputSystem;

public class DetectInput : MonoBehaviour
{
    private void Start()
    {
        // Logs each typed character; the lambda is never unsubscribed.
        Keyboard.current.onTextInput += (char obj) =>
        {
            Debug.Log(obj);
        };

    }

}
