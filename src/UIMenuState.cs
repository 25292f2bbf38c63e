/*
 * Menu state names. Null comes first, so it is the default zero value.
 */
using UnityEngine;

[System.Serializable]
public enum UIMenuState
{
    Null,
    Start,
    MainMenu,
    About,
    Help,
    Settings,
    Language,
    LevelSelect,
    LevelSelectDetail,
    LevelDetail,
    Endless
}
