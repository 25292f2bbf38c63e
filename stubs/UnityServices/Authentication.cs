// Stand-in for Unity Authentication (Unity.Services.Authentication): anonymous sign-in with a player id kept in PlayerPrefs.
using System;
using System.Threading.Tasks;
using Unity.Services.Core;
using UnityEngine;

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        const string PlayerIdKey = "unity.services.playerId";
        static readonly AuthenticationService instance = new AuthenticationService();

        public static AuthenticationService Instance
        {
            get
            {
                UnityServices.RequireInitialized("Authentication");
                return instance;
            }
        }

        public string PlayerId { get; private set; }
        public bool IsSignedIn => PlayerId != null;

        /// <summary>
        /// Sign-in makes no network call in this stub: the id comes from PlayerPrefs, or is a new
        /// 28-character GUID stored there, unlike Unity's service, which signs in with its servers.
        /// </summary>
        public Task SignInAnonymouslyAsync()
        {
            PlayerId = PlayerPrefs.GetString(PlayerIdKey, "");
            if (PlayerId == "")
            {
                PlayerId = Guid.NewGuid().ToString("N").Substring(0, 28);
                PlayerPrefs.SetString(PlayerIdKey, PlayerId);
            }
            return Task.CompletedTask;
        }
    }
}
