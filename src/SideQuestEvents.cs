/*
 * Two IEvent payloads carrying the SideQuest that started or was completed.
 */
using RS.Util;

public struct SideQuestStartedEvent : IEvent
{
    public SideQuest SideQuest;
}

public struct SideQuestCompleteEvent : IEvent
{
    public SideQuest SideQuest;
}
