/*
 * Editor test component for Latin-script text. It compares a custom uppercase conversion with
 * plain invariant uppercasing and turns latinText into a WordMatchBase through LatinLanguage for
 * preview.
 */
using UnityEngine;
using Core;
using Sirenix.OdinInspector;
using Core.Words;
using WordMatch;
using Language;
using System;

public class TestLatin : SerializedMonoBehaviour {
    public string inputText;
    public string culture;
    public string upperCaseText;
    public string upperCaseInvariantText;
    public string latinText;
    public WordMatchBase wordMatch;
    public WordObjectSetter wordObjectSetter;

    public void DebugText(string text) {
        Debug.Log(text);
    }

    /// <summary>
    /// Fills both fields so the custom and invariant results can be compared side by side.
    /// </summary>
    public void ToUpperCase() {
        this.upperCaseText = this.CustomUpperCase(this.inputText);
        this.upperCaseInvariantText = this.inputText.ToUpperInvariant();
    }

    public void ConvertLatinToWordMatch() {
        this.wordMatch = LatinLanguage.I.LatinToWordMatch(this.latinText);
        if (this.wordObjectSetter != null) {
            this.wordObjectSetter.wordMatchBase = this.wordMatch;
        }
    }

    /// <summary>
    /// ToUpperInvariant leaves the lowercase sharp s as it is, so it is replaced with the capital
    /// sharp s afterwards.
    /// </summary>
    public string CustomUpperCase(string s) {
        return s.ToUpperInvariant().Replace('ß', 'ẞ');
    }

    /// <summary>
    /// Maps any remaining capital sharp s back to the lowercase form after invariant lowercasing.
    /// </summary>
    public string CustomLowerCase(string s) {
        return s.ToLowerInvariant().Replace('ẞ', 'ß');
    }
}
