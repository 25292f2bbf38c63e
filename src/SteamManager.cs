using Steamworks;
using UnityEngine;

/// <summary>
/// Starts the Steam client API when the game starts (if GlobalRef.EnableSteam is on), runs its
/// callbacks every frame and shuts it down with the game.
/// </summary>
public class SteamManager : SingletonMB<SteamManager>
{
    private bool _initialized;

    /// <summary>
    /// False while Steam is off or failed to start; Steam calls may only be made when true.
    /// </summary>
    public static bool Initialized => EI != null && EI._initialized;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Initialize()
    {
        if (SingletonSO<GlobalRef>.I.EnableSteam.Value)
        {
            new GameObject(nameof(SteamManager)).AddComponent<SteamManager>();
        }
    }

    protected override void SingletonAwakened()
    {
        base.SingletonAwakened();
        // Started outside the Steam client, the game is relaunched through it and this copy quits.
        if (SteamAPI.RestartAppIfNecessary(new AppId_t(SingletonSO<GlobalRef>.I.steamAppId)))
        {
            Application.Quit();
            return;
        }

        _initialized = SteamAPI.Init();
        if (!_initialized)
        {
            Debug.LogError("[Steamworks] SteamAPI.Init() failed; Steam is not running or the app id is wrong.");
        }
    }

    private void Update()
    {
        if (_initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    protected override void SingletonDestroyed()
    {
        base.SingletonDestroyed();
        if (_initialized)
        {
            SteamAPI.Shutdown();
            _initialized = false;
        }
    }
}
