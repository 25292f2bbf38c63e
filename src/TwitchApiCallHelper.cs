using System.IO;
using System.Text;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Calls the Twitch API with the app's client id and, once signed in, the user's bearer token.
/// </summary>
public class TwitchApiCallHelper : MonoBehaviour
{
    public string TwitchAuthToken { get; set; } = "";
    public string TwitchClientId { get; set; } = "";

    public void Clear()
    {
        TwitchAuthToken = "";
    }

    /// <summary>
    /// Returns the response body; a failed call throws.
    /// </summary>
    public async UniTask<string> CallApi(string endpoint, string method, string body = "")
    {
        using var request = new UnityWebRequest(endpoint, method);
        request.downloadHandler = new DownloadHandlerBuffer();
        if (!string.IsNullOrEmpty(body))
        {
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
            request.SetRequestHeader("Content-Type", "application/json");
        }

        request.SetRequestHeader("Client-Id", TwitchClientId);
        // The token request itself is made before there is a token to send.
        if (!string.IsNullOrEmpty(TwitchAuthToken))
        {
            request.SetRequestHeader("Authorization", "Bearer " + TwitchAuthToken);
        }

        await request.SendWebRequest();
        if (request.result != UnityWebRequest.Result.Success)
        {
            throw new IOException($"{method} {endpoint} failed: {request.error}");
        }

        return request.downloadHandler.text;
    }
}
