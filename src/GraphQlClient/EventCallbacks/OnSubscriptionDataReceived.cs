namespace GraphQlClient.EventCallbacks {
    /// <summary>
    /// An event occuring when data is returned from graphql for your subscribed query
    /// </summary>
    public class OnSubscriptionDataReceived : Event<OnSubscriptionDataReceived> {
        public string data;

        /// <summary>
        /// The payload is kept exactly as the string received, with no parsing here.
        /// </summary>
        public OnSubscriptionDataReceived(string data) {
            this.data = data;
        }
    }
}
