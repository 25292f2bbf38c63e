using RS.Util;

/// <summary>
/// Events for the level and its shift
/// </summary>
public struct LevelChangedEvent : IEvent
{
}

public struct LevelStartedEvent : IEvent
{
}

public struct LevelEndedEvent : IEvent
{
}

public struct RestaurantClosedEvent : IEvent
{
}

public struct SideQuestEndEvent : IEvent
{
}

public struct UpgradeFinishEvent : IEvent
{
}
