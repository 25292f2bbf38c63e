using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A string state of the scene that story scripts set; scene objects follow it through OnStateChanged.
/// </summary>
public class SceneStateString : MonoBehaviour
{
    public string state;
    public UnityEvent<string> OnStateChanged = new UnityEvent<string>();

    public void SetState(string value)
    {
        state = value;
        OnStateChanged.Invoke(value);
    }
}
