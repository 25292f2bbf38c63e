namespace RS.Util
{
    /// <summary>
    /// Marks a struct as an event that EventBus can carry.
    /// </summary>
    public interface IEvent
    {
    }
}
