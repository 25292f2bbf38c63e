// Stand-in for the Twitcher chat plug-in (Twitcher): a chat client on the IRC-like chat server and a chat panel.
using System;
using TwitchLib.Client;
using UnityEngine;

namespace Twitcher
{
    public static class TwitcherUtil
    {
        public enum LoggingMode { Silent, Logging }
        public static LoggingMode logging;

        internal static void Log(string line)
        {
            if (logging == LoggingMode.Logging) Debug.Log("[Twitcher] " + line);
        }
    }

    public class Message
    {
        public readonly string user, text;
        internal Message(string user, string text) { this.user = user; this.text = text; }
    }

    public class ChatClient
    {
        readonly ChatConnection connection;
        readonly string channel;

        public string Username { get; }
        public event Action<Message> onMessageReceived;

        internal ChatClient(string oauth, string channel)
        {
            this.channel = channel.ToLowerInvariant();
            Username = this.channel;
            connection = new ChatConnection(Username, oauth, channel, OnLine);
        }

        public void SendPrivMessage(string text)
        {
            TwitcherUtil.Log($"{Username}: {text}");
            connection.Send($"PRIVMSG #{channel} :{text}");
        }

        void OnLine(string nick, string command, string target, string text)
        {
            TwitcherUtil.Log($"{command} {nick} {target} {text}");
            if (command == "PRIVMSG") onMessageReceived?.Invoke(new Message(nick, text));
        }
    }

    public class TwitchController
    {
        public ChatClient Client { get; private set; }

        public static TwitchController Create(string oauth, string channel) => new TwitchController { Client = new ChatClient(oauth, channel) };
    }

    public class ChatDisplay : MonoBehaviour
    {
        [SerializeField] private TMPro.TMP_Text output;
        [SerializeField] private int maxLines = 50;

        public void DisplayMessage(string user, string text)
        {
            var lines = ((string.IsNullOrEmpty(output.text) ? "" : output.text + "\n") + $"{user}: {text}").Split('\n');
            output.text = string.Join("\n", lines, Math.Max(0, lines.Length - maxLines), Math.Min(lines.Length, maxLines));
        }
    }
}
