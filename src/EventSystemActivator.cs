/*
 * On Awake, Start, OnEnable and every Update, disables this EventSystem when FindObjectsOfType
 * finds more than one, and enables it again when that search finds none.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventSystem))]
public class EventSystemActivator : MonoBehaviour
{
    void Awake()
    {
        Check();
    }

    void Start()
    {
        Check();
    }

    void OnEnable()
    {
        Check();
    }

    /// <summary>
    /// This runs the scene-wide search every frame.
    /// </summary>
    void Update()
    {
        Check();
    }

    void Check()
    {
        var eventSystem = GetComponent<EventSystem>();
        var otherEventSystems = FindObjectsOfType<EventSystem>();

        if (eventSystem.enabled && otherEventSystems.Length > 1)
        {
            eventSystem.enabled = false;
            return;
        }
        
        if (eventSystem.enabled == false && otherEventSystems.Length == 0)
        {
            eventSystem.enabled = true;
        }
    }
}
