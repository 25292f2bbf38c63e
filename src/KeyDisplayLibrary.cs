/*
 * Returns the text shown for an Input System key, taken from an inspector-filled dictionary when
 * the key has an entry, and otherwise the current keyboard's display name for that key in lower
 * case.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

[CreateAssetMenu()]
public class KeyDisplayLibrary : SingletonSO<KeyDisplayLibrary>
{
    [Serializable]
    public class KeyDisplay
    {
        public Sprite sprite;
        public string text;
        public Font font;
    }

    [Serializable]
    public class KeyDisplayDict : SerializedDictionary<Key, KeyDisplay>
    {
    }

    public KeyDisplayDict dict = new KeyDisplayDict();

    public string GetDisplay(Key key)
    {
        if (dict.TryGetValue(key, out KeyDisplay keyDisplay))
        {
            return keyDisplay.text;
        }

        return Keyboard.current[key].displayName.ToLower();
    }
}
