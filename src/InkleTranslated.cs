/*
 * A ScriptableObject that maps each language name to a compiled Ink JSON asset and returns the one
 * for I2's current language.
 */
using System;
using I2.Loc;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

[CreateAssetMenu]
public class InkleTranslated : ScriptableObject
{
    [Serializable]
    public class JsonDict : SerializedDictionary<string, TextAsset>
    {

    }
    public JsonDict jsonDict = new JsonDict();

    public TextAsset GetCurrentJson()
    {
        // Returns null when the current language has no entry, and StoryManager then plays
        // nothing.
        if (jsonDict.TryGetValue(LocalizationManager.CurrentLanguage, out TextAsset json))
        {
            return json;
        }
        return null;
    }
    
}
