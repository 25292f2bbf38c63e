/*
 * Binds settings stored as Unity Atoms variables to PlayerPrefs when the game starts, before any
 * scene loads. Each bound variable saves itself under its asset name whenever it changes, is
 * restored from any saved value, and then has a handler applied to it. The fullscreen setting
 * changes the screen resolution, and the two stream settings forward to TwitchIntegrationManager.
 * The remaining settings are bound with empty handlers, so they are only persisted, and other code
 * reads their variables.
 */
using UnityEngine;
using UnityAtoms.BaseAtoms;

public class SettingManager : SingletonSO<SettingManager>
{
    public BoolVariable enableFullscreen;
    
    [Header("Twitch")]
    public BoolVariable enableStreamIntegrations;
    public BoolVariable enableTwitchMouse;

    [Header("Accessibility")]
    public BoolVariable enableCaseSensitive;
    public BoolVariable enableUseNumber;
    public BoolVariable enableUseSymbol;
    public BoolVariable enableKeypressIndicator;
    public BoolVariable enableCapslockIndicator;
    public BoolVariable enableTutorial;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)] 
    static void Initialize()
    {
        I.InitializeInstance();
    }
    
    public void InitializeInstance()
    {
        // Every binding depends on the variables being assigned in the inspector and on
        // TwitchIntegrationManager being reachable at this early point.
        ConnectToPlayerPrefs(enableFullscreen, UpdateEnableFullscreen);
        ConnectToPlayerPrefs(enableStreamIntegrations, SingletonMB<TwitchIntegrationManager>.I.SetEnabled);
        ConnectToPlayerPrefs(enableTwitchMouse, SingletonMB<TwitchIntegrationManager>.I.SetMouseFeatureEnabled);
        ConnectToPlayerPrefs(enableUseSymbol, (value) => { } );
        ConnectToPlayerPrefs(enableCaseSensitive, (value) => { });
        ConnectToPlayerPrefs(enableUseNumber, (value) => { });
        ConnectToPlayerPrefs(enableKeypressIndicator, (value) => { });
        ConnectToPlayerPrefs(enableCapslockIndicator, (value) => { });
        ConnectToPlayerPrefs(enableTutorial, (value) => { });
    }

    public static void ConnectToPlayerPrefs(BoolVariable variable, System.Action<bool> handler)
    {
        // The saving listener is registered before the stored value is loaded, so the load goes
        // through the same Changed path as a change by the player.
        variable.Changed.Register(() =>
        {
            // Bools are stored as 1 or 0 and read back as true for any non-zero value.
            PlayerPrefs.SetInt(variable.name, variable.Value ? 1 : 0);
        });
        variable.Changed.Register(handler);
        
        if(PlayerPrefs.HasKey(variable.name))
        {
            // Keys are asset names, so two variables with the same name would share one stored
            // value.
            variable.Value = PlayerPrefs.GetInt(variable.name) != 0;
        }
        
        // Called explicitly so the handler runs at least once with the loaded or default value,
        // even when loading did not change the variable.
        handler(variable.Value);
    }
    
    public static void ConnectToPlayerPrefs(IntVariable variable, System.Action<int> handler)
    {
        variable.Changed.Register(() =>
        {
            PlayerPrefs.SetInt(variable.name, variable.Value);
        });
        variable.Changed.Register(handler);
        
        if(PlayerPrefs.HasKey(variable.name))
        {
            variable.Value = PlayerPrefs.GetInt(variable.name);
        }
        
        handler(variable.Value);
    }

    public static void ConnectToPlayerPrefs(FloatVariable variable, System.Action<float> handler)
    {
        variable.Changed.Register(() =>
        {
            PlayerPrefs.SetFloat(variable.name, variable.Value);
        });
        variable.Changed.Register(handler);
        
        if(PlayerPrefs.HasKey(variable.name))
        {
            variable.Value = PlayerPrefs.GetFloat(variable.name);
        }
        
        handler(variable.Value);
    }

    void UpdateEnableFullscreen(bool value)
    {
        // On means 1920x1080 in a fullscreen window; off means a 1280x720 window.
        if(value)
        {
            Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
        }
        else
        {
            Screen.SetResolution(1280, 720, FullScreenMode.Windowed);
        }
    }
}
