/*
 * Data shapes that JsonUtility fills from the device-code and token replies, so field names must
 * match the JSON keys.
 */
using System.Collections.Generic;

public class DeviceCodeGrantResponse
{
    public string device_code;
    public int expires_in;
    public int interval;
    public string user_code;
    public string verification_uri;
}

public class AccessTokenResponse
{
    public string access_token;
    public int expires_in;
    public string refresh_token;
    public List<string> scope;
    public string token_type;
    /// <summary>
    /// Stays 0 when the reply has no status key.
    /// </summary>
    public int status;
    public string message;
}
