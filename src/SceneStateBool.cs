using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A bool state of the scene that story scripts set; scene objects follow it through OnStateChanged.
/// </summary>
public class SceneStateBool : MonoBehaviour
{
    public bool state;
    public UnityEvent<bool> OnStateChanged = new UnityEvent<bool>();

    public void SetState(bool value)
    {
        state = value;
        OnStateChanged.Invoke(value);
    }
}
