/*
 * IEvent payloads carrying the upgrade UI or the purchased upgrade effect.
 */
using RS.Util;
using UnityEngine;

public struct UpgradeSceneEvent : IEvent
{
    public UpgradeUI UpgradeUI;
}

public struct UpgradePurchasedEvent : IEvent
{
    public AbstractUpgradeEffect UpgradeEffect;
}
