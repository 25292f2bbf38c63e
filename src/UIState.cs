using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A component with an integer visual state. Subclasses give the count and draw the state in
/// RefreshUI.
/// </summary>
public abstract class UIState : MonoBehaviour
{
    [SerializeField]
    protected int             _state;
    [SerializeField]
    protected UnityEvent      onStageChanged;
    
    public abstract int StateCount { get; }

    public virtual int State
    {
        get => _state;
        set
        {
            // The change event fires only when the value differs, but RefreshUI runs on every set.
            // The event fires after the new value is stored.
            if (_state != value)
            {
                _state = value;
                onStageChanged?.Invoke();
            }
            RefreshUI();
        }
    }

    void OnEnable()
    {
        RefreshUI();
    }

    void OnValidate()
    {
        RefreshUI();
    }

    public virtual void RefreshUI()
    {
    }
    
    /// <summary>
    /// Set the state to a random value.
    /// </summary>
    public void SetRandom()
    {
        if (StateCount == 0)
            return;

        // The upper bound is exclusive, so this gives 0 to StateCount-1.
        State = UnityEngine.Random.Range(0, StateCount);
    }
    
    /// <summary>
    /// Set the state to the last value.
    /// </summary>
    public void SetLast()
    {
        // With StateCount 0 this sets -1.
        State = StateCount - 1;
    }

    /// <summary>
    /// Set the state to the first value.
    /// </summary>
    public void SetFirst()
    {
        State = 0;
    }
    
    public void SetLast(bool value)
    {
        if (value)
        {
            SetLast();
        }
        else
        {
            SetFirst();
        }
    }
}
