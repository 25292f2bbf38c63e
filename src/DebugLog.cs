/*
 * Wraps Debug.Log in a public instance method taking one string.
 */
using UnityEngine;

public class DebugLog : MonoBehaviour
{
    public void Log(string text) =>
        Debug.Log(text);
}
