// Stand-in for Unity Remote Config (Unity.Services.RemoteConfig): settings read from a local JSON file (UNITY_REMOTE_CONFIG_PATH).
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using UnityEngine;

namespace Unity.Services.RemoteConfig
{
    public struct ConfigResponse { }

    public class RuntimeConfig
    {
        internal JObject values = new JObject();

        public string GetString(string key, string defaultValue = "") => values[key]?.ToString() ?? defaultValue;
        public bool GetBool(string key, bool defaultValue = false) => values[key] is JToken t ? (bool)t : defaultValue;
        public int GetInt(string key, int defaultValue = 0) => values[key] is JToken t ? (int)t : defaultValue;
    }

    public class RemoteConfigService
    {
        public static RemoteConfigService Instance { get; } = new RemoteConfigService();

        public RuntimeConfig appConfig { get; } = new RuntimeConfig();
        public event Action<ConfigResponse> FetchCompleted;

        /// <summary>
        /// This stub reads the local JSON file rather than fetching from Unity's servers;
        /// FetchCompleted fires on the next engine update, and never if the read fails.
        /// </summary>
        public void FetchConfigs<T, T2>(T userAttributes, T2 appAttributes) where T : struct where T2 : struct
        {
            try
            {
                UnityServices.RequireInitialized("Remote Config");
                appConfig.values = JObject.Parse(File.ReadAllText(ServiceSettings.RemoteConfigPath));
            }
            catch (Exception e)
            {
                Debug.LogError("[RemoteConfig] fetch failed: " + e.Message);
                return;
            }
            Action deliver = null;
            deliver = () =>
            {
                EngineLoop.OnUpdate -= deliver;
                FetchCompleted?.Invoke(new ConfigResponse());
            };
            EngineLoop.OnUpdate += deliver;
        }
    }
}
