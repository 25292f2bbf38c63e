namespace GraphQlClient.EventCallbacks
{
    /// <summary>
    /// An event occuring after subscription has been started
    /// </summary>
    public class OnSubscriptionHandshakeComplete : Event<OnSubscriptionHandshakeComplete> { }
}
