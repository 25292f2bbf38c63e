// The plain stand-in for the renderer: prints the visible texts that changed (or came into view) during the frame.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Host
{
    public static class TextPrinter
    {
        static readonly Dictionary<TMP_Text, string> shown = new Dictionary<TMP_Text, string>();
        public static Action<string> Output = Console.WriteLine;

        public static bool IsVisible(TMP_Text t)
        {
            if (t == null || !t.isActiveAndEnabled || string.IsNullOrWhiteSpace(t.text)) return false;
            float alpha = t.color.a;
            foreach (var g in t.GetComponentsInParent<CanvasGroup>()) alpha *= g.alpha;
            return alpha > 0.01f;
        }

        /// Prints each visible text whose content differs from what was last printed for it.
        public static void PrintChanged()
        {
            foreach (var t in TMP_Text.Live.ToArray())
            {
                var now = IsVisible(t) ? t.GetParsedText().Trim() : null;
                shown.TryGetValue(t, out var before);
                if (now == before) continue;
                shown[t] = now;
                if (now != null) Output($"{t.name}: {now}");
            }
            foreach (var t in new List<TMP_Text>(shown.Keys)) if (t == null) shown.Remove(t);
        }
    }
}
