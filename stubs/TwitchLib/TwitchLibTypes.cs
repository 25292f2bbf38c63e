// Stand-in for TwitchLib's chat models and event args (TwitchLib.Client.Models, TwitchLib.Client.Events).
using System;

namespace TwitchLib.Client.Models
{
    public class ConnectionCredentials
    {
        internal readonly string username, oauth;

        public ConnectionCredentials(string twitchUsername, string twitchOAuth)
        {
            username = twitchUsername.ToLowerInvariant();
            oauth = twitchOAuth != null && twitchOAuth.StartsWith("oauth:") ? twitchOAuth : "oauth:" + twitchOAuth;
        }
    }

    public class JoinedChannel
    {
        internal readonly string channel;
        internal JoinedChannel(string channel) { this.channel = channel; }
    }

    /// <summary>
    /// Keeps only sender and text; TwitchLib's ChatMessage also carries tag data such as badges and
    /// colour.
    /// </summary>
    public class ChatMessage
    {
        public string Username { get; }
        public string Message { get; }
        internal ChatMessage(string username, string message) { Username = username; Message = message; }
    }
}

namespace TwitchLib.Client.Events
{
    public class OnMessageReceivedArgs : EventArgs
    {
        public Models.ChatMessage ChatMessage { get; internal set; }
    }
}
