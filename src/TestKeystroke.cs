/*
 * While enabled, rebuilds the output text on each input change by joining TextUtil.toJamo of every
 * character.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TestKeystroke : MonoBehaviour
{
    public TMP_InputField inputField;
    public TMP_Text output;

    void OnEnable()
    {
        inputField.onValueChanged.AddListener(OnValueChangedHandler);
    }

    /// <summary>
    /// Removing here pairs with OnEnable, so re-enabling never registers the handler twice.
    /// </summary>
    void OnDisable()
    {
        inputField.onValueChanged.RemoveListener(OnValueChangedHandler);
    }

    public void OnValueChangedHandler(string text)
    {
        string sum = "";
        foreach(var c in text)
        {
            sum += TextUtil.toJamo(c);
        }
        output.text = sum;
    }
}
