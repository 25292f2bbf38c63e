using System.Collections.Generic;
using UnityEngine;

public class BuildPresetMenu : MonoBehaviour {
    /* Symbols */
    public List<string> essentialSymbols;
    public List<string> normalBuildSymbols;
    public List<string> expoBuildSymbols;

    /* Settings */
    private string _symbols = "";

    /// <summary>
    /// Each preset combines the essential symbols with one build-specific list.
    /// </summary>
    private void SetNormalBuildPreset() {
        SetSymbolsFromLists(new() { essentialSymbols, normalBuildSymbols });
    }

    private void SetExpoBuildPreset() {
        SetSymbolsFromLists(new() { essentialSymbols, expoBuildSymbols });
    }

    private void SetSymbolsFromLists(List<List<string>> lists) {
        foreach (List<string> symbolList in lists) {
            foreach (string symbol in symbolList) {
                // Symbols are joined with a trailing semicolon each, e.g. A and B give "A;B;".
                _symbols += symbol + ";";
            }
        }

#if UNITY_EDITOR
        UnityEditor.PlayerSettings.SetScriptingDefineSymbolsForGroup(UnityEditor.EditorUserBuildSettings.selectedBuildTargetGroup, _symbols);
#endif
        _symbols = string.Empty;
    }
}
