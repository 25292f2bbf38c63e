using UnityEngine;

public class QuitGameOnKeypress : MonoBehaviour {
    public KeyCode key = KeyCode.Escape;

    // Update is called once per frame
    void Update() {
        // GetKeyDown is true only on the frame of the press, so holding the key does not repeat
        // the quit.
        if (Input.GetKeyDown(key)) {
            // Application.Quit has no effect in the editor, only in a built player.
            Application.Quit();
        }
    }
}
