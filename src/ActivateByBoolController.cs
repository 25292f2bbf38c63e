using UnityEngine;

public class ActivateByBoolController : MonoBehaviour, IAlwaysAwake
{
    public AbstractBoolController controller;
    
    /// <summary>
    /// True if this script already execute the awake method
    /// (because awake is weird and sometimes not called)
    /// </summary>
    public bool didAwake { get; private set; }
    
    public void Awake()
    {
        if (didAwake) return;
        didAwake = true;
        TryAwake();
    }

    public void TryAwake()
    {
        // Without a controller the object is never toggled by this script.
        if (controller == null)
        {
            return;
        }

        controller.onValueChanged.AddListener(OnValueChanged);
        // The listener only hears later changes, so the current value is applied immediately.
        OnValueChanged(controller.value);
    }

    private void OnDestroy()
    {
        if(controller == null) return;
        controller.onValueChanged.RemoveListener(OnValueChanged);
    }

    void OnValueChanged(bool value)
    {
        // Checking activeSelf first avoids redundant SetActive calls when the value already
        // matches.
        if(gameObject.activeSelf != value) gameObject.SetActive(value);
    }
}
