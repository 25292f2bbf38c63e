// The plain stand-in for the renderer: prints the visible texts (and the names and places of shown sprites) that changed or came into view during the frame, and those hidden; a word that takes no input shows in parentheses.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class TextPrinter
    {
        static readonly Dictionary<Component, string> shown = new Dictionary<Component, string>();
        public static Action<string> Output = Console.WriteLine;

        static bool Visible(Component b, float alpha)
        {
            if (b == null || !b.gameObject.activeInHierarchy || b is Behaviour { enabled: false } || b is Renderer { enabled: false }) return false;
            foreach (var g in b.GetComponentsInParent<CanvasGroup>()) alpha *= g.alpha;
            return alpha > 0.01f;
        }

        public static bool IsVisible(TMP_Text t) => Visible(t, t ? t.color.a : 0) && !string.IsNullOrWhiteSpace(t.text);

        /// What a component shows: a text's parsed text, or "[sprite]" for an image or sprite renderer with a sprite (an image's place after it).
        static string Shown(Component c) => c switch
        {
            TMP_Text t => !IsVisible(t) ? null : t.GetComponentInParent<Core.Words.WordObject>() is { State: Core.Words.WordObject.WordObjectState.Disabled } ? $"({t.GetParsedText().Trim()})" : t.GetParsedText().Trim(),
            Image i => i.sprite != null && Visible(i, i.color.a) ? $"[{i.sprite.name}]{Place(i.rectTransform)}" : null,
            SpriteRenderer r => r.sprite != null && Visible(r, r.color.a) ? $"[{r.sprite.name}]" : null,
            _ => null,
        };

        /// Where an image is in its parent's height, in percent from the bottom (" 40-60%"); nothing when it spans all of it.
        static string Place(RectTransform r)
        {
            float h = r.parent is RectTransform p ? p.rect.height : 0, lo = r.anchorMin.y * h + r.offsetMin.y, hi = r.anchorMax.y * h + r.offsetMax.y;
            return h <= 0 || lo == 0 && hi == h ? "" : $" {Mathf.Min(lo, hi) * 100 / h:0}-{Mathf.Max(lo, hi) * 100 / h:0}%";
        }

        /// Prints each visible text or sprite whose content differs from what was last printed for it, and "(hidden)" for one disabled in view.
        public static void PrintChanged()
        {
            var live = TMP_Text.Live.Cast<Component>().Concat(UnityEngine.Object.FindObjectsOfType<Image>()).Concat(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>());
            foreach (var c in live.Concat(shown.Keys).Distinct().ToArray())
            {
                var now = Shown(c);
                shown.TryGetValue(c, out var before);
                if (now == before) continue;
                shown[c] = now;
                if (now != null) Output($"{c.name}: {now}");
                else if (c != null && c is Behaviour { enabled: false, gameObject.activeInHierarchy: true }) Output($"{c.name}: (hidden)");
            }
            foreach (var c in shown.Where(p => p.Key == null || p.Value == null).Select(p => p.Key).ToList()) shown.Remove(c);
        }
    }
}
