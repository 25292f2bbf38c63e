using System;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;
using System.Threading.Tasks;

public class AccessTokenManager : MonoBehaviour
{
    static readonly HttpClient client = new HttpClient();
    static readonly string client_id = "YOUR_TWITCH_CLIENT_ID";
    static readonly string scopes = "channel:bot chat:edit chat:read";

    /// <summary>
    /// Runs the device-code flow once, when the component starts. Because it is async void, nothing
    /// awaits it and its exceptions are not passed back to a caller.
    /// </summary>
    private async void Start()
    {
        //1. Get your device code
        var values = new Dictionary<string, string>
        {
            { "client_id", client_id },
            { "scopes", scopes }
        };

        var content = new FormUrlEncodedContent(values);
        var response = await client.PostAsync("https://id.twitch.tv/oauth2/device", content);
        var responseString = await response.Content.ReadAsStringAsync();
        // JsonUtility leaves a field at its default when the JSON has no key for it.
        DeviceCodeGrantResponse dcfResponse = JsonUtility.FromJson<DeviceCodeGrantResponse>(responseString);


        //2. Open the verification_uri; this will prompt the user to log in and authorize your application.
        Debug.Log(dcfResponse.verification_uri);
        Application.OpenURL(dcfResponse.verification_uri);


        //3. Poll the /oauth2/token endpoint at the interval returned
        //4. Get your token, yay!
        AccessTokenResponse atslResponse;
        // The loop ends on a response whose status reads as 0, or on an error other than a pending
        // authorization (the user denied it or the device code expired).
        while (true)
        {
            // Waits a fixed 5 seconds before every poll, including the first one.
            await Task.Delay(5000);

            //Set up your request
            values = new Dictionary<string, string>
            {
                { "client_id", client_id },
                { "scopes", scopes },
                {"grant_type", "urn:ietf:params:oauth:grant-type:device_code"},
                {"device_code", dcfResponse.device_code}
            };

            content = new FormUrlEncodedContent(values);
            response = await client.PostAsync("https://id.twitch.tv/oauth2/token", content);
            responseString = await response.Content.ReadAsStringAsync();
            atslResponse = JsonUtility.FromJson<AccessTokenResponse>(responseString);

            // A successful token response has no status key, so status stays 0 and the loop ends.
            // A pending-authorization reply carries a nonzero status and keeps the loop polling.
            if (atslResponse.status == 0)
                break;

            //If not successful, watch for user authoriztaion status
            Debug.Log(atslResponse.message);
            if (atslResponse.message != "authorization_pending")
                return;
        }


        //5.  Wooo!!! Your eccess token is here!!
        Debug.Log("Access token received");
        //Never share this information!!!!
        //You can now use `atslResponse.access_token` to make all kinds of requests to the Twitch API!
    }
}
