using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An int state of the scene that story scripts set; scene objects follow it through OnStateChanged.
/// </summary>
public class SceneStateInt : MonoBehaviour
{
    public int state;
    public UnityEvent<int> OnStateChanged = new UnityEvent<int>();

    public void SetState(int value)
    {
        state = value;
        OnStateChanged.Invoke(value);
    }
}
