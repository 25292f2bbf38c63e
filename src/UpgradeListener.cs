/*
 * Drives a boolean from an upgrade's stage: the value is true when CurrentStage reaches the
 * threshold, and false with no upgrade. Listen subscribes to the upgrade's stage changes and to
 * the global endless flag, then runs the handler once so the state is current. Either source
 * forces a recheck and re-raises the stage through OnStageChanged.
 */
using UnityAtoms;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UpgradeListener : AbstractBoolController
{
    [SerializeField]
    AbstractUpgradeEffect _upgrade;

    /// <summary>
    /// With the default of 1, stage 0 gives false and stage 1 or higher gives true.
    /// </summary>
    [SerializeField] int _stageTrueThreshold = 1;

    public AbstractUpgradeEffect               upgrade
    {
        get => _upgrade;
        set
        {
            // Detaching from the old upgrade first keeps it from still driving this listener after
            // the swap.
            Unlisten();
            _upgrade = value;
            Listen();
        }
    }

    public int                                 currentStage => upgrade?.CurrentStage ?? 0;

    public int                                 stageTrueThreshold
    {
        get => _stageTrueThreshold;
        set
        {
            _stageTrueThreshold = value;
            CheckValue();
        }
    }

    public UnityEvent<int> OnStageChanged = new UnityEvent<int>();

    public override void TryAwake()
    {
        base.TryAwake();
        Listen();
    }

    void OnDestroy()
    {
        Unlisten();
    }

    public override bool CalculateInternalValue()
    {
        if (!upgrade)
            return false;

        return upgrade.CurrentStage >= stageTrueThreshold;
    }

    void OnStageChangedHandler(int stage)
    {
        ForceCheckValue(true);
        OnStageChanged.Invoke(stage);
    }

    void Unlisten()
    {
        if (upgrade)
        {
            upgrade.OnStageChanged.RemoveListener(OnStageChangedHandler);
        }
        GlobalRef.I.isEndless.Changed.Unregister(IsEndlessChangedHandler);
    }

    void Listen()
    {
        if (!upgrade)
            return;

        // Clearing existing subscriptions first keeps repeated Listen calls from registering the
        // handlers twice.
        Unlisten();

        upgrade.OnStageChanged.AddListener(OnStageChangedHandler);
        GlobalRef.I.isEndless.Changed.Register(IsEndlessChangedHandler);

        OnStageChangedHandler(upgrade.CurrentStage);
    }

    void IsEndlessChangedHandler()
    {
        OnStageChangedHandler(upgrade.CurrentStage);
    }
}
