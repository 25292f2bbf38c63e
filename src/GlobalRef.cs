/*
 * Holds project-wide assets and runtime state in one ScriptableObject singleton. It exposes
 * inspector-assigned colors, materials, prefabs, language assets, scene references and Unity Atoms
 * variables for game state. Callers set CurrentLevel, and optionally CurrentProgression, before
 * they drive scene flow: the gameplay loaders load the scene named by the level's type and then
 * tell RestaurantManager to read the level from here, and GoToScene_Gameplay_Next chooses between
 * the next level, the next progression and an end scene. A handler registered before the first
 * scene keeps the current LanguageSO in step with I2 Localization. WaitIfPaused lets async code
 * suspend until isPaused turns false.
 */
using System;
using Core.Dish;
using Core.LevelManagement;
using Core.MiniGame;
using Core.Words;
using Core.Words.Generator;
using Cysharp.Threading.Tasks;
using Eflatun.SceneReference;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityAtoms.BaseAtoms;
using Sirenix.Serialization;
using NodeCanvas.Framework;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

public class GlobalRef : SingletonSO<GlobalRef>
{
    /// <summary>
    /// The star counts are read live from the save data on each access and are not cached here.
    /// </summary>
    public int totalStars => SingletonSO<SavingManager>.I.saveData.TotalStars;
    public int spentStars => SingletonSO<SavingManager>.I.saveData.SpentStars;
    public int availableStars => SingletonSO<SavingManager>.I.saveData.AvailableStars;
    public Color highlightColor;
    public Color errorColor;
    
    public Material defaultMaterial;
    public Material highlightMaterial;
    
    public BoolVariable isTutorial;
    
    public BoolVariable isPaused;
    public BoolVariable isMiniGameActive;
    public BoolVariable isForcePaused;
    public BoolVariable isCutscene;
    public BoolVariable isUpgrade;
    public BoolVariable isEndless;
    public BoolVariable isUpgradePopUp;
    public BoolVariable isPauseMenuActive;
    public BoolVariable canPause;
    
    public FloatVariable timeElapsed;
    public FloatVariable timeElapsedNormal;
    public FloatVariable wpm;
    public FloatVariable shiftDuration;
    public FloatVariable accuracy;
    public IntVariable totalCustomerServed;
    public IntVariable totalSales;
    public IntVariable currentLevel;
    public IntVariable ratKilled;
    public IntVariable totalCustomerAngry;
    
    /// <summary>
    /// Backing field for currentLanguage. The localization event handler writes this field
    /// directly.
    /// </summary>
    LanguageSO _currentLanguage;
    public LanguageListSO languages;
    public LanguageSO englishLanguage;
    public LanguageSO frenchLanguage;
    public LanguageSO italianLanguage;
    public LanguageSO germanLanguage;
    public LanguageSO spanishLanguage;
    public LanguageSO chineseLanguage;
    public LanguageSO japaneseLanguage;
    public LanguageSO koreanLanguage;
    public LanguageSO indonesianLanguage;
    public LanguageSO portugueseLanguage;
    
    public LocalizedString difficultyStringVeryHard;
    public LocalizedString difficultyStringHard;
    public LocalizedString difficultyStringNormal;
    public LocalizedString difficultyStringEasy;
    public LocalizedString difficultyStringVeryEasy;
    
    public SceneReference Scene_MainMenu;
    public SceneReference Scene_Credits;
    public SceneReference Scene_Wishlist;
    public SceneReference Scene_GameplayTesting;
    
    public LevelProgressionListSO levelProgressions;
    
    [NonSerialized]
    public Level CurrentLevel;
    
    [NonSerialized]
    public LevelProgression CurrentProgression;
    
    public LevelType CurrentLevelType => CurrentProgression.levelType;
    /// <summary>
    /// Prefers the progression's level type and falls back to the current level's own type. It
    /// returns null only when neither is set.
    /// </summary>
    public UpgradeData UpgradeData
    {
        get
        {
            if (CurrentProgression)
            {
                return CurrentLevelType.upgradeData;
            }

            if (CurrentLevel)
            {
                return CurrentLevel.levelType.upgradeData;
            }
            
            return null;
        }
    }

    public CharacterSO defaultChef;
    public CharacterSO npcCharacter;
    public List<CustomerTypeSO> customerTypes = new List<CustomerTypeSO>();
    public List<CharacterSO> characters = new List<CharacterSO>();

    public Sprite forgetDishSprite, anyDishSprite;
    
    public WordObject WordObjectPrefab;
    public WordObject WordObjectUIPrefab;
    public GameObject CapsLockHatPrefab;
    public Rat RatPrefab;
    public Rat RatTwitchPrefab;
    public PopupUI ScorePopupUIPrefab;
    public PopupUI HeartPopupUIPrefab;
    public PopupUI MouseClickPopupUIPrefab;
    public CustomerUI CustomerUIPrefab;
    public RecipeVisualizer RecipeVisualizerPrefab;
    public Emoticon EmoticonPrefab;
    public DialogueBox DialogueBoxPrefab;
    public KeyDisplayPopUp KeyDisplayPopUpPrefab;
    public Actor ActorPrefab;
    
    public AnimationSpriteStateController eatingVFX;
    public GameObject angryVFX;
    
    public BoolVariable HasDebugConsole;
    public BoolVariable PreventCutscene;
    public BoolVariable UnlockAll;
    
    public BoolVariable IsPrologue;
    public BoolVariable IsProduction;
    public BoolVariable IsDevelopment;
    public BoolVariable IsDemo;
    public BoolVariable IsExpo;
    public BoolVariable EnableSteam;
    
    public uint mainSteamAppId;
    public uint prologueSteamAppId;

    /// <summary>
    /// Selects the prologue's Steam app id whenever IsPrologue is true, and the main id otherwise.
    /// </summary>
    public uint steamAppId => IsPrologue.Value ? prologueSteamAppId : mainSteamAppId;

    public SaveData saveData => SingletonSO<SavingManager>.I.saveData;

    public List<MiniGame> miniGames;

    public WordBankSO defaultWordBank;

    public LanguageSO currentLanguage
    {
        get => _currentLanguage;
        // Setting this also switches I2's active language, so the whole UI re-localizes to the
        // chosen asset's language.
        set
        {
            _currentLanguage = value;
            LocalizationManager.CurrentLanguage = _currentLanguage.language;
        }
    }
    
    public List<InkleTranslated> inkleTranslateds = new List<InkleTranslated>();

    public SpriteLibrary spriteLibrary;

    Camera _mainCamera;
    Camera _uiCamera;
    
    public Camera mainCamera
    {
        get
        {
            // The `!` test on a Unity object is also true once the cached camera is destroyed, as
            // happens on a scene change, so the lookup runs again in the new scene.
            if (!_mainCamera)
            {
                _mainCamera = Camera.main != null ? Camera.main : GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();
            }

            return _mainCamera;
        }
    }

    public Camera uiCamera
    {
        get
        {
            if (!_uiCamera)
            {
                // Falls back to the main camera when no object is tagged UICamera.
                _uiCamera = GameObject.FindWithTag("UICamera")?.GetComponent<Camera>() ?? mainCamera;
            }

            return _uiCamera;
        }
    }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Initialize()
    {
        // Removing the handler before adding it keeps repeated initialization from stacking
        // duplicate handlers. The direct call then syncs the field with whatever language I2
        // already has active.
        LocalizationManager.OnLocalizeEvent -= OnLocalizeEventHandler;
        LocalizationManager.OnLocalizeEvent += OnLocalizeEventHandler;
        OnLocalizeEventHandler();
    }

    static void OnLocalizeEventHandler()
    {
        // Takes the first listed LanguageSO whose language matches I2's current language. If none
        // matches, _currentLanguage keeps its previous value. Writing the field rather than the
        // property keeps this handler from setting LocalizationManager.CurrentLanguage again from
        // inside its own event.
        foreach (var languageSO in I.languages.languages)
        {
            if (languageSO.language == LocalizationManager.CurrentLanguage)
            {
                I._currentLanguage = languageSO;
                break;
            }
        }
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void SetCanPause(bool value)
    {
        canPause.Value = value;
    }
    
    public void TogglePauseMenu(bool open)
    {
        TogglePauseMenu(open, false);
    }
    
    public void TogglePauseMenu(bool open, bool force)
    {
        // The canPause gate can only be bypassed with force, for example TogglePauseMenu(true,
        // true) opens the menu even while canPause is false.
        if (canPause.Value || force)
        {
            isPauseMenuActive.Value = open;
        }
    }
    
    public void ToggleForcePause(bool value)
    {
        isForcePaused.Value = value;
    }

    public void GoToScene_MainMenu()
    {
        SceneManager.LoadScene(Scene_MainMenu.Name);
    }

    public void GoToScene_LevelSelection()
    {
        // The menu state must be set on the global blackboard before the main menu scene loads, so
        // that the scene opens on level select rather than its default screen.
        GlobalBlackboard.Find("global").SetVariableValue("menuState", UIMenuState.LevelSelect);
        
        SceneManager.LoadScene(Scene_MainMenu.Name);
    }

    public void PlayLevel(Level level, Action onSceneLoaded = null)
    {
        CurrentLevel = level;
        // Fire-and-forget, so the caller returns before the scene has loaded. The callback runs
        // only once loading completes.
        GoToScene_Gameplay(onSceneLoaded).Forget();
    }

    public void RetryLevel()
    {
        // Reloads the scene of the unchanged CurrentLevel.
        GoToScene_Gameplay().Forget();
    }
    
    public async UniTask GoToScene_Gameplay(Action onSceneLoaded = null)
    {
        // The scene comes from the level's type, not from the level itself. After the load, the
        // callback runs first, and only then is RestaurantManager told to take its level from
        // GlobalRef.
        await SceneManager.LoadSceneAsync(CurrentLevel.levelType.scene.Name);
        onSceneLoaded?.Invoke();
        RestaurantManager.I.getLevelFromGlobal = true;
    }
    
    public async UniTask GoToScene_Cutscene(string sceneName, Action onSceneLoaded = null)
    {
        await SceneManager.LoadSceneAsync(sceneName);
        onSceneLoaded?.Invoke();
        RestaurantManager.I.getLevelFromGlobal = true;
        // Marks the loaded scene to play only its cutscene.
        RestaurantManager.I.cutsceneOnly = true;

        // Resumes the awaiting caller after the frame's PostLateUpdate, so code after the await
        // sees one full frame of the new scene.
        await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);
    }
    
    public void GoToScene_Wishlist()
    {
        SceneManager.LoadScene(Scene_Wishlist.Name);
    }

    public async void GoToScene_Credits()
    {
        // The credits scene is loaded only after the flash-out finishes. Being async void, the
        // caller cannot await it.
        await ScreenFXManager.I.FlashOut(1f);
        SceneManager.LoadScene(Scene_Credits.Name);
    }

    public void SetLevelProgressionFromCurrentLevel()
    {
        // A null CurrentLevel leaves CurrentProgression null rather than throwing.
        CurrentProgression = CurrentLevel?.GetLevelProgression();
    }

    public void GoToScene_Gameplay_Next()
    {
        // Resolves in order: a level not beaten gives level select, then the next level, then the
        // first level of the next progression, then credits in production builds or the wishlist
        // scene otherwise. For example, winning the last level of a middle progression loads that
        // next progression's level 0. The level branches read CurrentProgression, so it must
        // already be set.
        if (!CurrentLevel.IsCurrentBestWinning())
        {
            GoToScene_LevelSelection();
            return;
        }

        if (!CurrentLevel.IsLastLevel())
        {
            // go to next level
            CurrentLevel = CurrentProgression.GetNextLevel(CurrentLevel);
            GoToScene_Gameplay().Forget();
            return;
        }

        if (!CurrentProgression.IsLastProgression())
        {
            // go to next progression
            CurrentProgression = levelProgressions.GetNextLevelProgression(CurrentProgression);
            CurrentLevel = CurrentProgression.GetLevel(0);
            GoToScene_Gameplay().Forget();
            return;
        }

        if (IsProduction.Value)
        {
            // go to credits, end of the game
            GoToScene_Credits();
            return;
        }

        GoToScene_Wishlist();
    }
    
    /// <summary>
    /// Returns at once when not paused. Otherwise it waits for isPaused to change to false, and
    /// changes to true are ignored.
    /// </summary>
    public async UniTask WaitIfPaused(CancellationToken ct = default)
    {
        if (!isPaused.Value)
        {
            return;
        }

        // Completes on the first unpause. The handler is unregistered when the wait ends.
        var cs = new UniTaskCompletionSource();

        // The lambda parameter shadows the field, which is why the field is reached through
        // this.isPaused below.
        Action<bool> onChanged = (bool isPaused) =>
        {
            if (!isPaused)
            {
                cs.TrySetResult(); // unpaused
            }
        };
        this.isPaused.Changed.Register(onChanged);

        // Cancellation ends the wait and unregisters the handler too.
        try
        {
            // A cancelled token makes this await throw OperationCanceledException, and the finally
            // block still runs.
            await cs.Task.AttachExternalCancellation(ct);
        }
        finally
        {
            this.isPaused.Changed.Unregister(onChanged);
        }
    }

    public CharacterSO GetCharacterByName(string name)
    {
        // Any name starting with "NPC" maps to the single shared npcCharacter. Other names match a
        // character's asset name exactly, and give null when nothing matches.
        if(name.StartsWith("NPC")) return npcCharacter;
        return characters.FirstOrDefault(character => character.name == name);
    }
}
