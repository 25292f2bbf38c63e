// Stand-in for TwitchLib.Unity's Client: a chat bot on the IRC-like chat server, events raised on the main thread.
using System;
using System.Collections.Generic;
using TwitchLib.Client;
using TwitchLib.Client.Events;
using TwitchLib.Client.Models;
using UnityEngine;

namespace TwitchLib.Unity
{
    public class Client
    {
        readonly List<JoinedChannel> joined = new List<JoinedChannel>();
        ConnectionCredentials credentials;
        string channel;
        ChatConnection connection;

        public IReadOnlyList<JoinedChannel> JoinedChannels => joined;
        public event EventHandler<OnMessageReceivedArgs> OnMessageReceived;

        public void Initialize(ConnectionCredentials credentials, string channel)
        {
            this.credentials = credentials;
            this.channel = channel;
        }

        public void Connect() => connection = new ChatConnection(credentials.username, credentials.oauth, channel, OnLine);

        public void Disconnect() => connection?.Close();

        public void SendMessage(JoinedChannel channel, string message) => connection.Send($"PRIVMSG #{channel.channel} :{message}");

        void OnLine(string nick, string command, string target, string text)
        {
            if (command == "JOIN" && nick == credentials.username) joined.Add(new JoinedChannel(target));
            else if (command == "PRIVMSG") OnMessageReceived?.Invoke(this, new OnMessageReceivedArgs { ChatMessage = new ChatMessage(nick, text) });
            else if (command == "NOTICE") Debug.LogWarning("[TwitchLib] " + text);
        }
    }
}
