/*
 * Logs each lifecycle callback this component receives, tagged with the object name and
 * QuitUtil.GetActiveScene(), to show their call order.
 */
using UnityEngine;

public class LifeCycleDebug : MonoBehaviour
{
    private void Awake()
    {
        Print("Awake");
    }

    private void OnEnable()
    {
        Print("OnEnable");
    }

    private void Start()
    {
        Print("Start");
    }

    private void OnDisable()
    {
        Print("OnDisable");
    }

    private void OnDestroy()
    {
        Print("OnDestroy");
    }

    void Print(string value)
    {
        Debug.Log(name + ": " + value + QuitUtil.GetActiveScene());
    }
}
