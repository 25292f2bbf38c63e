using System;
using UnityEngine;
using TwitchLib.Unity;
using TwitchLib.Client.Models;
using TwitchLib.Client.Events;
using Object = System.Object;


public class TwitchClient: MonoBehaviour
{
    Client _client;
    
    string _channelName = "examplechannel"; // The channel to connect to.
    string _botName = "examplechatbot"; // Your bots name.
    string _botAcessToken = "YOUR_BOT_OAUTH_TOKEN"; // Oauth token that you can get from this website https://twitchapps.com/tmi/.

    private void Start()
    {
        // Keeps the game updating and the client handling messages while the window is unfocused.
        Application.runInBackground = true;
        ConnectionCredentials credentials = new ConnectionCredentials(_botName, _botAcessToken);
        _client = new Client();
        _client.Initialize(credentials, _channelName);
        _client.Connect();
        //Currently we check for message received from the client.
        _client.OnMessageReceived += ClientOnOnMessageReceived;
    }

    private void OnDestroy()
    {
        // Unsubscribes the handler; the connection itself is left as it is.
        _client.OnMessageReceived -= ClientOnOnMessageReceived;
    }

    private void ClientOnOnMessageReceived(Object sender, OnMessageReceivedArgs e)
    {
        print($"{e.ChatMessage.Username}: {e.ChatMessage.Message}");
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            // JoinedChannels is empty until the join completes, so pressing 1 before that fails on
            // the index.
            _client.SendMessage(_client.JoinedChannels[0], "test message from the bot");
        }
    }
}
