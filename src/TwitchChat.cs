/*
 * Connects the game to Twitch chat. On Start it reuses a saved token to look up the user and
 * create the chat client. Otherwise the login button starts OAuth and a coroutine, which builds
 * the client once the login callback has stored the token and channel name. ButtonEvent_Send sends
 * typed text and also shows it in the local display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitcher;
using UnityEngine;
using UnityEngine.UI;

public class TwitchChat : MonoBehaviour
{
    //Twitch settings
    [Header("Twitch Settings")]
    [SerializeField][Tooltip("Name of channel to join.")] private string channelToJoin;
    [Header("Chat Settings")]
    [SerializeField] private GameObject chatContent;
    [SerializeField][Tooltip("Display for the chat output")] private ChatDisplay chatDisplay;
    [SerializeField][Tooltip("Input for chat to send.")] private InputField chatInput;
    [SerializeField] private GameObject loginButton;

    [SerializeField] private TwitchOAuth oauth;
    [SerializeField] private TwitchApiCallHelper twitchApiCallHelper;

    private TwitchController twitch;
    
    private string _token;
    private string _channelName;
    private bool _loginSuccess;
    
    // Start is called before the first frame update
    async void Start()
    {
        oauth.OnSuccessLogin += OauthOnOnSuccessLogin;
        loginButton.SetActive(true);
        
        // A saved "twitchCode" entry skips the login button. The stored object is cast to
        // ApiCodeTokenResponse, and its access token authorises the user lookup.
        if (SingletonSO<SavingManager>.I.saveData.State.TryGetValue("twitchCode", out var value))
        {
            ApiCodeTokenResponse tokenData = (ApiCodeTokenResponse)value;
            loginButton.SetActive(false);
            twitchApiCallHelper.TwitchAuthToken = tokenData.access_token;
            var user = await GetUser();
            chatContent.SetActive(true);
            TwitcherUtil.logging = TwitcherUtil.LoggingMode.Logging;
            // The token is passed with an "oauth:" prefix, the same form LoginCallback uses.
            twitch = TwitchController.Create("oauth:" + tokenData.access_token, user.display_name);
            twitch.Client.onMessageReceived += OnMessageReceived;
        }
    }

    private async Task<ApiCodeUserResponse> GetUser()
    {
        string channelAPIEndpoint = "https://api.twitch.tv/helix/users";
        string userData = await twitchApiCallHelper.CallApi(channelAPIEndpoint, "GET");
        ResponseData responseData = JsonUtility.FromJson<ResponseData>(userData);
        // The first entry of the users reply is taken as the logged-in account; an empty data list
        // makes this index throw.
        return responseData.data[0];
    }

    private async void OauthOnOnSuccessLogin(string authToken)
    {
        var user = await GetUser();
        Debug.Log(user.display_name);
        
        //Set the login flag
        _loginSuccess = true;
        // All three fields are set in one synchronous step, so LoginCallback, which checks
        // _loginSuccess once per frame, also sees the token and channel name.
        _token = authToken;
        _channelName = user.display_name;

        Debug.Log("Login Success");
    }
    
    private void OnMessageReceived(Message message)
    {
    }

    //Used for the login button
    public void ButtonEvent_Login()
    {
        oauth.InitiateTwitchAuth();
        // The coroutine waits for OauthOnOnSuccessLogin to set _loginSuccess before building the
        // client.
        StartCoroutine(LoginCallback());
    }

    public void ButtonEvent_Send()
    {
        if (!string.IsNullOrEmpty(chatInput.text))
        {
            chatDisplay.DisplayMessage(twitch.Client.Username, chatInput.text);
            twitch.Client.SendPrivMessage(chatInput.text);
            chatInput.text = "";
        }
    }

    IEnumerator LoginCallback()
    {
        yield return new WaitUntil(() => _loginSuccess);
        SingletonSO<SavingManager>.I.Save();
        TwitcherUtil.logging = TwitcherUtil.LoggingMode.Logging;
        twitch = TwitchController.Create("oauth:" + _token, _channelName);
        twitch.Client.onMessageReceived += OnMessageReceived;
        loginButton.SetActive(false);
        chatContent.SetActive(true);
    }
}
