using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using RS;
using TwitchLib.Client;
using TwitchLib.Client.Events;
using TwitchLib.Client.Models;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/*
 * Setup for this script to work:
 * 1. Register your own application in twitch console (https://dev.twitch.tv/console/apps)
 * 2. Add an OAuth redirect URL on the app registration and set it to your local machine url, this demo use http://localhost:8080 as an example
 * 3. Once done, copy your Client ID and Client Secret and input it to the Inspector
 */
public class TwitchOAuth : MonoBehaviour
{
    [SerializeField] private string twitchAuthUrl = "https://id.twitch.tv/oauth2/authorize";
    [SerializeField] private string twitchClientId = "PUT YOUR CLIENT ID HERE";
    [SerializeField] private string twitchClientSecret = "PUT YOUR CLIENT SECRET HERE";
    [SerializeField] private string twitchRedirectUrl = "http://localhost:8080/";

    [SerializeField] private TwitchApiCallHelper twitchApiCallHelper;
    
    /// <summary>
    /// Raised after the token exchange finishes, passing the access token.
    /// </summary>
    public event Action<string> OnSuccessLogin;

    private HttpListener _listener;
    private Thread _listenerThread;
    private SynchronizationContext _mainThread;
    private string _twitchAuthStateVerify;
    private string _authToken;
    
    private void Awake()
    {
        twitchApiCallHelper.TwitchClientId = twitchClientId;
        // Keeps the game running while the browser has focus, so the local callback can be served.
        Application.runInBackground = true;
    }
    
    void Start()
    {
        _authToken = "";
    }

    private void OnDestroy()
    {
        if (_listener != null)
        {
            _listener.Abort();
        }
    }

    public void InitiateTwitchAuth()
    {
        // The redirect arrives on the listener's thread; its work is handed back to this one.
        _mainThread = SynchronizationContext.Current;
        string[] scopes = new[]
        {
            "user:read:email",
            "chat:edit",
            "chat:read",
            "channel:read:redemptions",
            "channel_subscriptions",
            "user:read:broadcast",
            "user:edit:broadcast",
            "channel:manage:redemptions"
        };

        // 16 random bytes become a 32-character lowercase hex state string, e.g. 0x0A,0xFF becomes
        // "0aff".
        byte[] stateBytes = new byte[16];
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(stateBytes);
        }
        _twitchAuthStateVerify = BitConverter.ToString(stateBytes).Replace("-", "").ToLowerInvariant();
        // Scopes are joined with "+" so they stay a single query value.
        string queryString = $"client_id={twitchClientId}&redirect_uri={UnityWebRequest.EscapeURL(twitchRedirectUrl)}&state={_twitchAuthStateVerify}&response_type=code&scope={string.Join("+", scopes)}";

        // The listener must be up before the browser opens, or the redirect can arrive with
        // nothing listening.
        StartLocalWebserver();
        Application.OpenURL($"{twitchAuthUrl}?{queryString}");

    }

    #region Local OAuth Server
        void StartLocalWebserver()
        {
            // A listener left by an unfinished sign-in is closed, which also ends its thread.
            _listener?.Close();
            _listener = new HttpListener();
            // Removing first keeps the prefix from being added twice.
            _listener.Prefixes.Remove(twitchRedirectUrl);
            _listener.Prefixes.Add(twitchRedirectUrl);
            _listener.Start();
            
            // handle the request at another thread, since http listener main thread will lock the game's main thread
            _listenerThread = new Thread(StartListener);
            _listenerThread.Start();
            Debug.Log("Start Local server");
        }

        void StartListener()
        {
            // Waits on each request in turn until a token is set or this thread's listener is
            // closed; a request without a valid code lets the loop wait for the next one.
            var listener = _listener;
            while (_authToken == "" && listener.IsListening)
            {
                listener.BeginGetContext(IncomingHttpRequest, listener).AsyncWaitHandle.WaitOne();
            }
        }

        //Handle the web response
        private void IncomingHttpRequest(IAsyncResult result)
        {
            HttpListenerContext context = _listener.EndGetContext(result);

            Debug.Log("Incoming Request");
            Debug.Log($"Method: {context.Request.HttpMethod}");
            Debug.Log($"LocalUrl : {context.Request.Url.LocalPath}");

            HttpListenerRequest request = context.Request;

            if (request.QueryString.AllKeys.Length > 0)
            {
                foreach (var key in request.QueryString.AllKeys)
                {
                    Debug.Log($"Key: {key}");
                }
            }

            string code = request.QueryString.Get("code");
            string returnedState = request.QueryString.Get("state");

            // The code is only used when the returned state matches the one sent, so callbacks
            // from other requests are ignored.
            if (!string.IsNullOrEmpty(code) && returnedState==_twitchAuthStateVerify)
            {
                _mainThread.Post(_ => GetTokenFromCode(code, () =>
                {
                    _listener.Stop();
                }), null);
            }

            // Every request gets the finished page, whether or not it carried a valid code.
            HttpListenerResponse response = context.Response;

            string responseString = "<html><body><b>DONE!</b><br>(You can close this tab/window now)</body></html>";
            byte[] buffer = Encoding.UTF8.GetBytes(responseString);
            response.ContentLength64 = buffer.Length;
            System.IO.Stream output = response.OutputStream;
            output.Write(buffer, 0, buffer.Length);
            output.Close();
        }
    #endregion

    public async void GetTokenFromCode(string code, Action onSuccess = null)
    {
        string url = $"https://id.twitch.tv/oauth2/token?client_id={twitchClientId}&client_secret={twitchClientSecret}&code={code}&grant_type=authorization_code&redirect_uri={UnityWebRequest.EscapeURL(twitchRedirectUrl)}";

        twitchApiCallHelper.TwitchClientId = twitchClientId;
        var data = await twitchApiCallHelper.CallApi(url, UnityWebRequest.kHttpVerbPOST, "");

        ApiCodeTokenResponse res = JsonUtility.FromJson<ApiCodeTokenResponse>(data);
        // The full token response goes into save data so the login can be restored on the next
        // load.
        SingletonSO<SavingManager>.I.saveData.SaveState("twitchCode", res);

        _authToken = res.access_token;
        twitchApiCallHelper.TwitchAuthToken = _authToken;
        
        // Runs the listener shutdown before the login handlers are notified.
        onSuccess?.Invoke();
        OnSuccessLogin?.Invoke(_authToken);

    }

    public void Clear()
    {
        _authToken = "";
    }

    public void ValidateToken()
    {
    }

    public void GetTokenFromRefreshToken(string refreshToken)
    {
    }
}
