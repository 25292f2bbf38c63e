// Stand-in for Twitch chat's IRC connection, shared by the TwitchLib and Twitcher stand-ins: TCP to TWITCH_CHAT_ADDRESS, lines handed over on the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace TwitchLib.Client
{
    internal sealed class ChatConnection
    {
        readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
        readonly List<string> outgoing = new List<string>();
        readonly Action<string, string, string, string> onLine;
        StreamWriter writer;
        bool closed;

        public ChatConnection(string nick, string pass, string channel, Action<string, string, string, string> onLine)
        {
            this.onLine = onLine;
            Send("PASS " + pass);
            Send("NICK " + nick);
            Send("JOIN #" + channel.ToLowerInvariant());
            EngineLoop.OnUpdate += Pump;
            Task.Run(Run);
        }

        async Task Run()
        {
            try
            {
                // The server address comes from an environment variable, where TwitchLib connects
                // to Twitch's own chat server.
                var address = (Environment.GetEnvironmentVariable("TWITCH_CHAT_ADDRESS") ?? "127.0.0.1:6667").Split(':');
                using var tcp = new TcpClient();
                await tcp.ConnectAsync(address[0], int.Parse(address[1]));
                var stream = tcp.GetStream();
                lock (outgoing)
                {
                    if (closed) return;
                    writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
                    outgoing.ForEach(writer.WriteLine);
                    outgoing.Clear();
                }
                var reader = new StreamReader(stream);
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                    if (line.StartsWith("PING")) Send("PONG" + line.Substring(4));
                    else received.Enqueue(line);
            }
            catch (Exception e)
            {
                received.Enqueue(":tmi.twitch.tv NOTICE * :Chat connection failed: " + e.Message);
            }
        }

        public void Send(string line)
        {
            lock (outgoing)
                if (writer == null) outgoing.Add(line);
                else writer.WriteLine(line);
        }

        public void Close()
        {
            EngineLoop.OnUpdate -= Pump;
            lock (outgoing) { closed = true; writer?.BaseStream.Close(); }
        }

        void Pump()
        {
            while (received.TryDequeue(out var line))
            {
                // IRCv3 tags before the first space are dropped unparsed, so badges, colours and
                // ids never reach the callback; TwitchLib parses them.
                if (line.StartsWith("@")) line = line.Substring(line.IndexOf(' ') + 1);
                string nick = "";
                if (line.StartsWith(":"))
                {
                    int space = line.IndexOf(' ');
                    nick = line.Substring(1, space - 1).Split('!')[0];
                    line = line.Substring(space + 1);
                }
                int colon = line.IndexOf(" :", StringComparison.Ordinal);
                string text = colon < 0 ? "" : line.Substring(colon + 2);
                var parts = (colon < 0 ? line : line.Substring(0, colon)).Split(' ');
                onLine(nick, parts[0], parts.Length > 1 ? parts[1].TrimStart('#') : "", text);
            }
        }
    }
}
