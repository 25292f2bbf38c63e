/*
 * Hides a TextMeshPro text while active. It writes one random lowercase letter per visible
 * character in a separate font, keeping whitespace so word lengths and line breaks match. It
 * restores the saved text and font when deactivated. Setting active to its current value does
 * nothing.
 */
using System.Linq;
using System.Text;
using RS;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class RedactedText : MonoBehaviour
{
    [SerializeField] private bool _active = false;

    public TMP_FontAsset redactedFont;

    [SerializeField, HideInInspector] private string originalText;
    [SerializeField, HideInInspector] private TMP_FontAsset originalFont;
    [SerializeField, HideInInspector] private string redactedText;

    public bool active
    {
        get
        {
            return _active;
        }
        set
        {
            if (_active == value)
                return;
            _active = value;
            UpdateDisplay();
        }
    }

    private void UpdateDisplay()
    {
        var text = GetComponent<TMP_Text>();
        if (active)
        {
            originalText = text.text;
            originalFont = text.font;
            // Forces a mesh update so GetParsedText reflects the current text with rich-text tags
            // stripped, and tags are not scrambled as letters.
            text.ForceMeshUpdate();
            string parsedText = text.GetParsedText();
            string chars = "abcdefghijklmnopqrstuvwxyz";
            StringBuilder sb = new();
            foreach (char c in parsedText)
            {
                if (char.IsWhiteSpace(c))
                {
                    sb.Append(c);
                    continue;
                }
                sb.Append(chars.GetRandom<char>(null));
            }
            redactedText = sb.ToString();
            text.text = redactedText;
            text.font = redactedFont;
        }

        else 
        {
            // Restores only what still matches the scrambled output, so text or font changed while
            // active is kept.
            if (text.text == redactedText)
                text.text = originalText;
            if (text.font == redactedFont)
                text.font = originalFont;
        }
    }
}
