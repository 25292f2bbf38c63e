/*
 * Main menu controller that never shows or hides panels itself. When a menu word object is
 * triggered, it writes a UIMenuState into the "menuState" variable of the NodeCanvas global
 * blackboard, and back buttons set "backTrigger" there, leaving the reaction to whatever reads
 * that blackboard. On Start it wipes saved progress when the expo flag is set, switches audio to
 * the main-menu music, and fills the book list with the configured level progressions.
 */
using System;
using Core.LevelManagement;
using MB_Scripts;
using NodeCanvas.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class MainMenuManager : MonoBehaviour
{
    [SerializeField] private TextWithWordObject start;
    [SerializeField] private TextWithWordObject startGame;
    [SerializeField] private TextWithWordObject setting;
    [SerializeField] private TextWithWordObject help;
    [SerializeField] private TextWithWordObject language;
    [SerializeField] private TextWithWordObject about;
    [SerializeField] private TextWithWordObject endless;
    [SerializeField] private GameObject booksObject;
    [SerializeField] private ButtonKeyObject[] backButtons;
    private void Awake()
    {
        // The trigger argument is ignored; each listener always selects the same state.
        start.OnTriggered.AddListener(i=>SetState(UIMenuState.MainMenu));
        startGame.OnTriggered.AddListener(i=>SetState(UIMenuState.LevelSelect));
        setting.OnTriggered.AddListener(i=>SetState(UIMenuState.Settings));
        help.OnTriggered.AddListener(i=>SetState(UIMenuState.Help));
        language.OnTriggered.AddListener(i=>SetState(UIMenuState.Language));
        about.OnTriggered.AddListener(i=>SetState(UIMenuState.About));
        endless.OnTriggered.AddListener(i=>SetState(UIMenuState.Endless));
    }

    private void Start()
    {
        // In expo mode saved progress is deleted on every load of this menu, so each session
        // starts from scratch.
        if (SingletonSO<GlobalRef>.I.IsExpo.Value)
        {
            SingletonSO<SavingManager>.I.Delete();
        }
        InitializeSound();
        PopulateBooks();
        foreach (var buttonKeyObject in backButtons)
        {
            buttonKeyObject.OnKeyReleased.AddListener(BackToPrevState);
        }
    }

    public void SetState(UIMenuState state)
    {
        GlobalBlackboard.Find("global").SetVariableValue("menuState", state);
    }

    public void SetState(string state)
    {
        // Names that don't parse, including wrong letter case since this TryParse overload is
        // case-sensitive, leave the blackboard untouched.
        if (Enum.TryParse<UIMenuState>(state, out var enumState))
        {
            GlobalBlackboard.Find("global").SetVariableValue("menuState", enumState);
        }
    }

    public void BackToPrevState()
    {
        GlobalBlackboard.Find("global").SetVariableValue("backTrigger", (object)true);
    }

    private void InitializeSound()
    {
        SingletonSO<AudioManager2>.I.StopAllAmbiences();
        SingletonSO<AudioManager2>.I.PlayBGM(SoundEvent.BGM.UI.MainMenu, false);
    }

    public void ResetProgress()
    {
        SingletonSO<SavingManager>.I.Delete();
    }

    private void PopulateBooks()
    {
        var progressionLevels = SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions;
        var bookInstances = ComponentUtil.GetComponentList<ProgressionBookUI>(booksObject.transform, progressionLevels.Count);
        // Books beyond the number returned are not touched; indexing assumes there are no fewer
        // progressions than books.
        for (int i = 0; i < bookInstances.Count; i++)
        {
            var book = bookInstances[i];
            var levelProgression = progressionLevels[i];
            book.levelProgression = levelProgression;
        }
    }
}
