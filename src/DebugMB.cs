/*
 * Exposes Debug.Log as an instance method that UnityEvents can call.
 */
using UnityEngine;

public class DebugMB : MonoBehaviour
{
    public void Log(string text)
    {
        Debug.Log(text);
    }
}
