// Stand-in for TextMesh Pro (TMPro): texts keep their string (rich-text tags included), style and a plain size model; every text change is reported through TMP_Text.TextChanged.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        public static event Action<TMP_Text> TextChanged;
        public static readonly List<TMP_Text> Live = new List<TMP_Text>();

        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36;
        [SerializeField] protected TMP_FontAsset m_fontAsset;

        public virtual string text
        {
            get => m_text;
            set
            {
                value ??= "";
                if (m_text == value) return;
                m_text = value;
                SetVerticesDirty();
                SetLayoutDirty();
                TextChanged?.Invoke(this);
            }
        }

        public TMP_FontAsset font { get => m_fontAsset; set { m_fontAsset = value; SetAllDirty(); } }

        public void SetText(string sourceText, bool syncTextInputBox = true) => text = sourceText;

        /// The text as shown: rich-text tags removed.
        public string GetParsedText() => Regex.Replace(m_text, "<[^>]*>", "");

        // A plain metrics model: every character is half the font size wide, every line 1.2 font sizes high.
        Vector2 PreferredSize()
        {
            var lines = GetParsedText().Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = Math.Max(longest, l.Length);
            // Tags are stripped before measuring, so "<b>ab</b>\ncde" at size 36 is 3 × 18 = 54
            // wide and 2 × 43.2 = 86.4 high; TextMesh Pro instead measures each glyph from the
            // font asset's metrics.
            return new Vector2(longest * m_fontSize * 0.5f, lines.Length * m_fontSize * 1.2f);
        }

        public void ForceMeshUpdate() => Rebuild();

        protected override void OnEnable() { Live.Add(this); base.OnEnable(); }
        protected override void OnDisable() { Live.Remove(this); base.OnDisable(); }

        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }
        public float minWidth => 0;
        public float preferredWidth => PreferredSize().x;
        public float flexibleWidth => -1;
        public float minHeight => 0;
        public float preferredHeight => PreferredSize().y;
        public float flexibleHeight => -1;
        public int layoutPriority => 0;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEngine.Events.UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public string text { get => m_Text; set { value ??= ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); } }
    }
}
