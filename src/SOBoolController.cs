/*
 * Reports whether the RestaurantManager treats _soRef as active, or true when there is no manager.
 * It re-checks on assignment and whenever a LevelChangedEvent is published.
 */
using UnityEngine;

public class SOBoolController : AbstractBoolController
{
    [SerializeField]
    private ScriptableObject _soRef;
    public ScriptableObject soRef
    {
        get => _soRef; 
        set
        {
            _soRef = value;
            CheckValue();
        }
    }

    #region Event

    private RS.Util.EventBinding<LevelChangedEvent> _levelChangedBinding;

    #endregion
    public override void Awake()
    {
        // The binding instance is kept so OnDestroy can deregister this same instance from the
        // event bus.
        _levelChangedBinding = new(CheckValue);
        RS.Util.EventBus<LevelChangedEvent>.Register(_levelChangedBinding);
        base.Awake();
    }

    private void OnDestroy()
    {
      RS.Util.EventBus<LevelChangedEvent>.Deregister(_levelChangedBinding);
    }

    public override bool CalculateInternalValue()
    {
        return SingletonMB<RestaurantManager>.I?.IsObjectActive(_soRef) ?? true;
    }
}
