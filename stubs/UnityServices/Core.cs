// Stand-in for Unity Gaming Services core (Unity.Services.Core): initialisation on the local machine.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        internal static bool initialized;

        /// <summary>
        /// This stub only sets a flag, whereas Unity's call initialises each installed service
        /// package.
        /// </summary>
        public static Task InitializeAsync()
        {
            initialized = true;
            return Task.CompletedTask;
        }

        internal static void RequireInitialized(string service)
        {
            if (!initialized) throw new InvalidOperationException($"{service}: Unity Services is not initialized; call UnityServices.InitializeAsync first.");
        }
    }
}

namespace Unity.Services.Core.Environments
{
    internal static class ServiceSettings
    {
        internal static string RemoteConfigPath => Environment.GetEnvironmentVariable("UNITY_REMOTE_CONFIG_PATH") ?? Path.Combine(AppContext.BaseDirectory, "RemoteConfig.json");
    }
}
