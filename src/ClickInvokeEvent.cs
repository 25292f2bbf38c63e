/*
 * Invokes OnClick once in every frame in which the left mouse button went down.
 */
using UnityEngine;
using UnityEngine.Events;

public class ClickInvokeEvent : MonoBehaviour
{
public UnityEvent OnClick = new UnityEvent();
    private void Update() 
     {
        if(Input.GetMouseButtonDown(0))
        {
            OnClick.Invoke();
        }
    }

}
