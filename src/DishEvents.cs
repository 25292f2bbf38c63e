using RS.Util;

/// <summary>
/// Events for dishes on the stations and the tray
/// </summary>
public struct DishBurnedEvent : IEvent
{
}

public struct SameDishEvent : IEvent
{
}

public struct DishDeletedEvent : IEvent
{
}
