/*
 * Connects the game to Twitch chat. At each save load, a stored token is restored. Otherwise
 * Connect starts the browser sign-in through TwitchOAuth, which raises OnSuccessLogin when it has
 * a token. Both paths look up the signed-in user and open a chat client on that user's channel.
 * Each chat message whose first word matches a configured GameCommand is buffered, and FixedUpdate
 * drains the buffer, awaiting one command at a time. Level changes post a status line to the
 * channel, and Logout deletes the saved token and resets the shared flags and variables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DG.Tweening;
using Eflatun.SceneReference;
using FMODUnity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TwitchLib.Client.Events;
using TwitchLib.Client.Models;
using TwitchLib.Unity;
using Sirenix.OdinInspector;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;
using JsonUtility = UnityEngine.JsonUtility;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class TwitchIntegrationManager : SingletonMB<TwitchIntegrationManager>
{
    [SerializeField] private TwitchOAuth oauth;
    [SerializeField] private BoolVariable twitchConnected;
    [SerializeField] private StringVariable twitchAccountName;
    [SerializeField] private TwitchApiCallHelper twitchApiCallHelper;
    [SerializeField] private GameCommand[] commands;

    public VoidEvent onLevelChanged;
    public VoidEvent onShiftEnd;

    private string _channelName;
    private bool _oauthInitiated;
    private bool _loginSuccess;
    private bool _enabled;
    /// <summary>
    /// Set while RunCommand drains the buffer, so FixedUpdate does not start a second drain.
    /// </summary>
    private bool _runningCommand;
    
    /// <summary>
    /// Filled by the chat message handler and emptied in arrival order by RunCommand.
    /// </summary>
    private Queue<ChatCommand> _commandBuffer = new ();

    private TwitchLib.Unity.Client _client;

    public bool Enabled => _enabled;

    protected override void SingletonAwakened()
    {
        base.SingletonAwakened();
        // Registered at awake so the saved token is checked each time save data finishes loading.
        SingletonSO<SavingManager>.I.OnAfterLoad.AddListener(CheckAuthToken);
    }

    protected override void SingletonStarted()
    {
        base.SingletonStarted();
        onLevelChanged.Register(LevelChanged);

        oauth.OnSuccessLogin += OauthOnSuccessLogin;
        Application.focusChanged += ApplicationOnfocusChanged;
    }

    private void OnDestroy()
    {
        oauth.OnSuccessLogin -= OauthOnSuccessLogin;
        Application.focusChanged -= ApplicationOnfocusChanged;
        
        SingletonSO<SavingManager>.I.OnAfterLoad.RemoveListener(CheckAuthToken);
        if (_client != null)
        {
            _client.OnMessageReceived -= ClientOnOnMessageReceived;
        }
        onLevelChanged.Unregister(LevelChanged);
    }

    private async void CheckAuthToken()
    {
        // Only acts when the save holds a "twitchCode" entry, which GetTokenFromCode writes. The
        // helper's token is set before GetUser because that call uses it. This path leaves
        // _loginSuccess false.
        if (SingletonSO<SavingManager>.I.saveData.State.TryGetValue("twitchCode", out var o))
        {
            ApiCodeTokenResponse response = (ApiCodeTokenResponse) o;

            twitchApiCallHelper.TwitchAuthToken = response.access_token;
            var authUser = await GetUser();

            twitchConnected.SetValue(true);
            twitchAccountName.SetValue(authUser.display_name);
            InitiateClient(authUser.display_name);
        }
    }

    private async Task<ApiCodeUserResponse> GetUser()
    {
        var url = "https://api.twitch.tv/helix/users";

        var result = await twitchApiCallHelper.CallApi(url, UnityWebRequest.kHttpVerbGET, "");

        // Parses with Unity's JsonUtility and returns the first entry of the data array.
        var authUserData = JsonUtility.FromJson<ResponseData>(result);
        return authUserData.data[0];
    }

    /// <summary>
    /// Runs after TwitchOAuth has stored the token and set it on the helper. twitchConnected is
    /// left for the focus handler to set.
    /// </summary>
    private async void OauthOnSuccessLogin(string authToken)
    {
        var authUser = await GetUser();

        _loginSuccess = true;
        _channelName = authUser.display_name;
        
        twitchAccountName.SetValue(authUser.display_name);
        InitiateClient(_channelName);
        
        Debug.Log("Login Success");
    }

    void InitiateClient(string channelName)
    {
        ConnectionCredentials credentials = new ConnectionCredentials("examplegamebot", TwitchSecret.botToken);

        // A new client is created on each call, so the previous one is let go and the message
        // handler is attached only to the newest one.
        DisconnectClient();
        _client = new TwitchLib.Unity.Client();
        _client.Initialize(credentials, channelName);

        _client.Connect();
        
        _client.OnMessageReceived += ClientOnOnMessageReceived;
    }

    void DisconnectClient()
    {
        if (_client == null) return;
        _client.OnMessageReceived -= ClientOnOnMessageReceived;
        _client.Disconnect();
        _client = null;
    }
    
    /// <summary>
    /// Marks the account connected on any focus change, but only after Connect began sign-in and
    /// the login completed, for example when the player returns from the browser tab.
    /// </summary>
    private void ApplicationOnfocusChanged(bool hasFocus)
    {
        if (_loginSuccess && _oauthInitiated)
        {
            twitchConnected.SetValue(true);
        }
    }

    private void FixedUpdate()
    {
        if (_commandBuffer.Count > 0 && !_runningCommand)
        {
            RunCommand();
        }
    }

    /// <summary>
    /// Commands added while one is awaited are picked up by the same loop. The flag is cleared only
    /// when the buffer is empty.
    /// </summary>
    async void RunCommand()
    {
        _runningCommand = true;
        while (_commandBuffer.Count > 0)
        {
            await _commandBuffer.Dequeue().Execute();
        }

        _runningCommand = false;
    }

    private void LevelChanged() 
    {
        // Posts only when enabled and a client exists, to the first channel the client joined.
        if (Enabled && _client != null)
        {
            var level = SingletonMB<RestaurantManager>.I.currentLevel;
            var levelDifficulty = SingletonSO<GameBalance>.I.difficulty.Value;
            
            _client.SendMessage(_client.JoinedChannels[0], $"@{twitchAccountName.Value} currently playing on level {level.name} on {levelDifficulty} difficulty");
        }
    }

    private void ClientOnOnMessageReceived(object sender, OnMessageReceivedArgs e)
    {
        var gameCommand = CommandIsValid(e.ChatMessage.Message);
        if (gameCommand)
        {
            AddCommand(e.ChatMessage, gameCommand);
        }
    }

    async void AddCommand(ChatMessage chatMessage, GameCommand gameCommand)
    {
        print(chatMessage.Message);
        
        var chatCommand = new ChatCommand(chatMessage, gameCommand);
        
        _commandBuffer.Enqueue(chatCommand);
    }

    GameCommand CommandIsValid(string chatMessage)
    {
        if (chatMessage != null)
        {
            // Split() with no arguments splits on whitespace, so the first word is the command. An
            // empty message yields one empty word, which matches no command unless one has an
            // empty string.
            string commandString = chatMessage.Split().ToArray()[0];

            var result = commands.FirstOrDefault(command => commandString == command.commandString || commandString == command.shortString);
            // A match whose CheckValidUsage fails is treated the same as no match.
            if (result != null && !result.CheckValidUsage())
                return null;

            return result;
        }

        return null;
    }

    public void SetEnabled(bool isEnable)
    {
        _enabled = isEnable;
    }

    public void SetMouseFeatureEnabled(bool isEnable)
    {

    }
    
    /// <summary>
    /// The save is deferred until _loginSuccess is true, because the token is put into save state
    /// only when the code exchange finishes.
    /// </summary>
    public void Connect()
    {
        _oauthInitiated = true;
        oauth.InitiateTwitchAuth();
        
        StartCoroutine(WaitUntilSaveAfterConnectedCoroutine());
    }

    IEnumerator WaitUntilSaveAfterConnectedCoroutine()
    {
        yield return new WaitUntil(() => _loginSuccess);
        SingletonSO<SavingManager>.I.Save();
    }
    
    public void Logout()
    {
        // The entry is removed and saved first, so the next load does not restore the old session.
        SingletonSO<SavingManager>.I.saveData.State.Remove("twitchCode");
        SingletonSO<SavingManager>.I.Save();
        
        twitchApiCallHelper.Clear();
        oauth.Clear();
        DisconnectClient();

        _loginSuccess = false;
        _oauthInitiated = false;

        _channelName = "";

        twitchConnected.SetValue(false);
        twitchAccountName.SetValue("");
    }

}
