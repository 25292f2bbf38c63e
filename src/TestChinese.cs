/*
 * Editor test component that turns chineseText into a WordMatchBase through ChineseLanguage. The
 * result is optionally pushed into a WordObjectSetter to preview it.
 */
using UnityEngine;
using Core;
using Sirenix.OdinInspector;
using Core.Words;
using WordMatch;
using Language;

public class TestChinese : SerializedMonoBehaviour {
    public string chineseText;
    public WordMatchBase wordMatch;
    public WordObjectSetter wordObjectSetter;

    public void DebugText(string text) {
        Debug.Log(text);
    }

    public void ConvertChineseToWordMatch() {
        this.wordMatch = ChineseLanguage.I.ChineseToWordMatch(this.chineseText);
        if (this.wordObjectSetter != null) {
            this.wordObjectSetter.wordMatchBase = this.wordMatch;
        }
    }
}
