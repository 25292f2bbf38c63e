/*
 * A data-free event class marking a canceled subscription, deriving from Event.
 */
namespace GraphQlClient.EventCallbacks {
    public class OnSubscriptionCanceled : Event<OnSubscriptionCanceled> { }
}
