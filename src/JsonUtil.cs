/*
 * Parses a top-level JSON array, which JsonUtility cannot read directly, by wrapping it as the
 * list field of an object.
 */
using System.Collections.Generic;
using UnityEngine;

public static class JsonUtil
{
    [System.Serializable]
    public class Wrapper<T> 
    {
        public List<T> list;
    }
    

    public static List<T> FromJsonList<T>(string jsonText)
    {
        return JsonUtility.FromJson<Wrapper<T>>("{ \"list\": " + jsonText + " }").list;
    }
}
