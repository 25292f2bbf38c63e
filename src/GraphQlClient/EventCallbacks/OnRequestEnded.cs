using System;

namespace GraphQlClient.EventCallbacks {
    /// <summary>
    /// An event occuring at the end of a query
    /// </summary>
    public class OnRequestEnded : Event<OnRequestEnded> {
        public string data;
        public bool success;
        public Exception exception;

        /// <summary>
        /// The constructor used decides success: data means true, an exception means false. The
        /// other field stays null.
        /// </summary>
        public OnRequestEnded(string data) {
            this.data = data;
            this.success = true;
        }

        public OnRequestEnded(Exception exception) {
            this.exception = exception;
            this.success = false;
        }
    }
}
