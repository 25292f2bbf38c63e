/*
 * Invokes the onStart event set in the Inspector once, when Unity calls Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventTrigger : MonoBehaviour
{
    public UnityEvent onStart = new();

    void Start()
    {
        onStart.Invoke();
    }
}
