/*
 * Polls the keyboard layout name each frame and invokes onLayoutChanged when it differs from the
 * last seen name. This also fires on the first Update unless the name is null.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class KeyboardLayout : SingletonSceneMB<KeyboardLayout>
{
    public UnityEvent onLayoutChanged = new ();

    public string layout => Keyboard.current.keyboardLayout;
    
    private string _lastLayout;
    
    void Update()
    {
        if (_lastLayout != layout)
        {
            _lastLayout = layout;
            onLayoutChanged.Invoke();
        }
    }
}
