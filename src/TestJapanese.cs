/*
 * Editor test tools for Japanese text. It loads a JSON list of kanji readings into a lookup keyed
 * by text, looks up single entries, and converts pasted lines into "word/readings" strings. It
 * also converts slash-hinted Japanese into a WordMatchBase through JapaneseLanguage.
 * ParseKanjiReadings must run before ShowEntry or Process, since both read the dictionary it
 * builds.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using Language;
using WordMatch;
using Core.Words;
using System;
using System.Linq;
using Newtonsoft.Json;

[System.Serializable]
public class KanjiReading {
    public string text;
    public string reading;
    public List<FuriganaPart> furigana;
}

[System.Serializable]
public class FuriganaPart {
    public string ruby;
    public string rt;
}

public class TestJapanese : SerializedMonoBehaviour {
    public TextAsset JmDictFurigana;
    public string japaneseText;
    public WordMatchBase wordMatch;
    public WordObjectSetter wordObjectSetter;

    private List<KanjiReading> kanjiReadings;
    private Dictionary<string, KanjiReading> kanjiReadingsDict;
    public string entryKanji;
    public KanjiReading entryReading;

    public int listCount => kanjiReadings?.Count ?? 0;
    public int dictCount => kanjiReadingsDict?.Count ?? 0;

    [TextArea(3, 10)]
    public string inputs;
    [TextArea(3, 10)]
    public string outputs;

    public void ParseKanjiReadings() {
        kanjiReadings = JsonConvert.DeserializeObject<List<KanjiReading>>(JmDictFurigana.text);
        kanjiReadingsDict = new Dictionary<string, KanjiReading>();
        foreach (KanjiReading entry in kanjiReadings) {
            // TryAdd keeps the first entry for a repeated text and drops later ones.
            kanjiReadingsDict.TryAdd(entry.text, entry);
        }
    }

    public void ShowEntry() {
        // Leaves entryReading null when the kanji is not in the dictionary.
        entryReading = kanjiReadingsDict.GetValueOrDefault(entryKanji);
    }

    /// <summary>
    /// Each non-empty line is looked up whole, then without a trailing "する" or "な". The stripped
    /// suffix's kana are appended to the readings. A part with an rt contributes that rt, and a
    /// part without one contributes its ruby split into single characters. For example, parts (A,
    /// "a") and ("BC", empty) give "X/a,B,C". Lines with no match pass through unchanged.
    /// </summary>
    public void Process() {
        outputs = string.Join('\n',
            inputs
            .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(input => {
                if (kanjiReadingsDict.TryGetValue(input, out KanjiReading reading)) {
                    return input + "/" + string.Join(',', reading.furigana.Select(furigana => {
                        return string.IsNullOrEmpty(furigana.rt) ? string.Join(',', furigana.ruby.ToCharArray()) : furigana.rt;
                    }));
                } else if (input.EndsWith("する") && kanjiReadingsDict.TryGetValue(input[..^2], out KanjiReading reading0)) {
                    return input + "/" + string.Join(',', reading0.furigana.Select(furigana => {
                        return string.IsNullOrEmpty(furigana.rt) ? string.Join(',', furigana.ruby.ToCharArray()) : furigana.rt;
                    })) + ",す,る";
                } else if (input.EndsWith("な") && kanjiReadingsDict.TryGetValue(input[..^1], out KanjiReading reading1)) {
                    return input + "/" + string.Join(',', reading1.furigana.Select(furigana => {
                        return string.IsNullOrEmpty(furigana.rt) ? string.Join(',', furigana.ruby.ToCharArray()) : furigana.rt;
                    })) + ",な";
                } else {
                    return input;
                }
            })
        );
    }
    
    public string japaneseHinted;
    public WordMatchBase oriWordMatch;
    public WordMatchBase outputWordMatch;
    public List<WordMatchBase> wordMatchTC = new List<WordMatchBase>();

    /// <summary>
    /// The slashed text is parsed first and then converted. wordObjectSetter must be assigned,
    /// because it is written without a check.
    /// </summary>
    public void JapaneseHintedToWordMatch() {
        this.oriWordMatch = WordMatchUtil.FromSlashedToWordMatch(this.japaneseHinted);
        this.outputWordMatch = JapaneseLanguage.I.JapaneseHintedToWordMatch(this.oriWordMatch);
        this.wordObjectSetter.wordMatchBase = this.outputWordMatch;
    }

    public void DebugText(string text) {
        Debug.Log(text);
    }
}
