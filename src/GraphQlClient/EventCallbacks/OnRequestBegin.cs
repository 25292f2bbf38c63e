namespace GraphQlClient.EventCallbacks
{
    /// <summary>
    /// An event occuring at the start of a query
    /// </summary>
    public class OnRequestBegin : Event<OnRequestBegin> { }
}
