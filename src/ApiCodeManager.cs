using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using System;

#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;



[System.Serializable]
public class ApiCodeTokenResponse {
    public string access_token;
    public int expires_in;
    public string refresh_token;
    public string[] scope;
    public string token_type;
}
[System.Serializable]
public class ResponseData
{
    public List<ApiCodeUserResponse> data;
}

[System.Serializable]
public class ApiCodeUserResponse
{
    public string id;
    public string login;
    public string display_name;
    public string type;
    public string broadcaster_type;
    public string description;
    public string profile_image_url;
    public string offline_image_url;
    public string view_count;
    public string email;
    public string created_at;
}
