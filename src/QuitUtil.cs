using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Tells code running in OnDisable/OnDestroy that the game is quitting, so it neither redraws nor
/// creates objects during teardown.
/// </summary>
public static class QuitUtil
{
    public static bool isDestroying { get; private set; }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void Initialize()
    {
        isDestroying = false;
        Application.quitting -= OnQuitting;
        Application.quitting += OnQuitting;
    }

    static void OnQuitting()
    {
        isDestroying = true;
    }

    public static string GetActiveScene()
    {
        return SceneManager.GetActiveScene().name;
    }
}
