/*
 * Derives one boolean from an overridable internal value, shaped by one behaviour while the
 * component is active and enabled and by another while it is not, and broadcasts it through
 * UnityEvents. Every path that changes an input (behaviour setters, the SetSame and SetDifferent
 * helpers, enabling, disabling) ends in CheckValue. CheckValue recomputes the value and fires
 * events only when it differs from the cached one. Awake runs once, guarded by didAwake, and
 * forces a first broadcast so listeners receive the starting value even when it matches the
 * default.
 */
using IngameDebugConsole.Extensions;
using UnityEngine;
using UnityEngine.Events;

public abstract class AbstractBoolController : MonoBehaviour, IAlwaysAwake
{
    /// <summary>
    /// Receives the new value on each change; onInvertValueChanged receives its negation in the
    /// same pass.
    /// </summary>
    public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
    public UnityEvent<bool> onInvertValueChanged = new UnityEvent<bool>();

    /// <summary>
    /// Exactly one of onTrue or onFalse fires per change, after the two value events.
    /// </summary>
    public UnityEvent onTrue = new UnityEvent();
    public UnityEvent onFalse = new UnityEvent();
    
    [SerializeField]
    private BoolController.Behaviour _enableBehaviour = BoolController.Behaviour.Normal;
    /// <summary>
    /// Setting this recomputes the value at once, so listeners hear the effect of the new behaviour
    /// straight away.
    /// </summary>
    public BoolController.Behaviour enableBehaviour
    {
        get => _enableBehaviour;
        set
        {
            _enableBehaviour = value;
            CheckValue();
        }
    }
    
    [SerializeField]
    private BoolController.Behaviour _disableBehaviour;
    public BoolController.Behaviour disableBehaviour
    {
        get => _disableBehaviour;
        set
        {
            _disableBehaviour = value;
            CheckValue();
        }
    }

    /// <summary>
    /// Cached result of the last check; it starts as true, and only a different computed value or a
    /// forced check fires events.
    /// </summary>
    public bool value { get; private set; } = true;
    public bool didAwake { get; private set; }

    /// <summary>
    /// The guard makes repeated calls harmless, so code can call Awake directly on an object whose
    /// Awake has not run yet.
    /// </summary>
    public virtual void Awake()
    {
        if (didAwake) return;
        didAwake = true;
        TryAwake();
    }

    public virtual void TryAwake()
    {
        ForceCheckValue(true);
    }

    /// <summary>
    /// Enabling and disabling switch CalculateValue between the two behaviours, so both must
    /// recompute.
    /// </summary>
    private void OnEnable()
    {
        CheckValue();
    }

    private void OnDisable()
    {
        CheckValue();
    }
    
    /// <summary>
    /// Writes both fields directly instead of through the setters, so the value is checked only
    /// once.
    /// </summary>
    public void SetSame(BoolController.Behaviour behaviour)
    {
        _enableBehaviour = behaviour;
        _disableBehaviour = behaviour;
        CheckValue();
    }

    public void SetSameAlways(bool value)
    {
        if(value) SetSame(BoolController.Behaviour.AlwaysTrue);
        else SetSame(BoolController.Behaviour.AlwaysFalse);
    }
    
    /// <summary>
    /// With true the internal value passes through unchanged; with false the result is forced to
    /// false, like a logical AND with the argument.
    /// </summary>
    public void SetSameAnd(bool value)
    {
        if(value) SetSame(BoolController.Behaviour.Normal);
        else SetSame(BoolController.Behaviour.AlwaysFalse);
    }

    /// <summary>
    /// With true the result is forced to true; with false the internal value passes through, like a
    /// logical OR.
    /// </summary>
    public void SetSameOr(bool value)
    {
        if(value) SetSame(BoolController.Behaviour.AlwaysTrue);
        else SetSame(BoolController.Behaviour.Normal);
    }
    
    public void SetSameNormal() => SetSame(BoolController.Behaviour.Normal);

    public void SetSameInvert() => SetSame(BoolController.Behaviour.Invert);

    public void SetSameAlwaysTrue() => SetSame(BoolController.Behaviour.AlwaysTrue);

    public void SetSameAlwaysFalse() => SetSame(BoolController.Behaviour.AlwaysFalse);
    
    /// <summary>
    /// Gives the disabled state the opposite of the enabled behaviour. For example, Normal gives
    /// Invert when disabled, so an internal true becomes true while enabled and false while
    /// disabled.
    /// </summary>
    public void SetDifferent(BoolController.Behaviour behaviour)
    {
        _enableBehaviour = behaviour;
        switch (behaviour)
        {
            case BoolController.Behaviour.Normal:
                _disableBehaviour = BoolController.Behaviour.Invert;
                break;
            case BoolController.Behaviour.Invert:
                _disableBehaviour = BoolController.Behaviour.Normal;
                break;
            case BoolController.Behaviour.AlwaysTrue:
                _disableBehaviour = BoolController.Behaviour.AlwaysFalse;
                break;
            case BoolController.Behaviour.AlwaysFalse:
                _disableBehaviour = BoolController.Behaviour.AlwaysTrue;
                break;
        }
        CheckValue();
    }
    
    public void SetDifferentAnd(bool value)
    {
        if(value) SetDifferent(BoolController.Behaviour.Normal);
        else SetDifferent(BoolController.Behaviour.AlwaysFalse);
    }

    public void SetDifferentOr(bool value)
    {
        if(value) SetDifferent(BoolController.Behaviour.AlwaysTrue);
        else SetDifferent(BoolController.Behaviour.Normal);
    }
    
    public void SetDifferentNormal() => SetDifferent(BoolController.Behaviour.Normal);

    public void SetDifferentInvert() => SetDifferent(BoolController.Behaviour.Invert);

    public void SetDifferentAlwaysTrue() => SetDifferent(BoolController.Behaviour.AlwaysTrue);

    public void SetDifferentAlwaysFalse() => SetDifferent(BoolController.Behaviour.AlwaysFalse);

    /// <summary>
    /// Invokes onTrue/onFalse if the value changed
    /// </summary>
    public virtual void CompleteCheckValue()
    {
        CheckValue();
    }

    protected void CheckValue()
    {
        ForceCheckValue(false);
    }
    
    /// <summary>
    /// The early return skips the work while QuitUtil reports destruction, or when the Unity object
    /// is already destroyed (the overloaded == treats it as null). With forceUpdate true, events
    /// fire even when the value is unchanged.
    /// </summary>
    protected void ForceCheckValue(bool forceUpdate)
    {
        if(QuitUtil.isDestroying || this == null) return;

        bool newValue = CalculateValue();
        if (value != newValue || forceUpdate)
        {
            value = newValue;
            onValueChanged?.Invoke(value);
            onInvertValueChanged?.Invoke(!value);
            if (value) onTrue.Invoke();
            else onFalse.Invoke();
        }
    }
    
    /// <summary>
    /// Base result is always true; subclasses override it to supply the real input that the
    /// behaviours then shape.
    /// </summary>
    public virtual bool CalculateInternalValue()
    {
        return true;
    }

    public bool CalculateValue()
    {
        var calculatedValue =  CalculateInternalValue();

        // Example: internal value true with Invert selected returns false; AlwaysTrue and
        // AlwaysFalse ignore the internal value entirely.
        switch (isActiveAndEnabled ? _enableBehaviour : _disableBehaviour)        //to make global things able to be disabled
        {
            case BoolController.Behaviour.Invert:
                calculatedValue = !calculatedValue;
                break;
            case BoolController.Behaviour.AlwaysTrue:
                calculatedValue = true;
                break;
            case BoolController.Behaviour.AlwaysFalse:
                calculatedValue = false;
                break;
            case BoolController.Behaviour.Normal:
                break;
        }

        return calculatedValue;
    }
}
