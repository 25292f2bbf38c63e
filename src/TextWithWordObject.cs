using System.Collections.Generic;
using System.Linq;
using Core.Words;
using Language;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using WordMatch;

/// <summary>
/// A text whose `backticked` words can be typed. text_ui shows the whole text; each word gets a
/// word object (GlobalRef.WordObjectUIPrefab) below this one, and typing word i raises
/// OnTriggered(i). Input goes to the words while receiveInputController is true.
/// </summary>
[RequireComponent(typeof(BoolController))]
public class TextWithWordObject : MonoBehaviour
{
    public TMP_Text text_ui;
    public UnityEvent<int> OnTriggered = new UnityEvent<int>();

    [SerializeField] private string _rawText = "";
    private readonly List<WordObject> _wordObjects = new List<WordObject>();

    public List<WordMatchBase> actionableWords { get; private set; } = new List<WordMatchBase>();
    public BoolController receiveInputController => GetComponent<BoolController>();

    /// <summary>
    /// Slashed words ("`漢字/かん,じ`") show their display and are typed by their reading,
    /// preprocessed for the current language.
    /// </summary>
    public string rawText
    {
        get => _rawText;
        set
        {
            _rawText = value;
            UpdateText();
        }
    }

    void Awake()
    {
        UpdateText();
    }

    /// <summary>
    /// True gives the controller back its normal value and false turns input off.
    /// </summary>
    public void SetReceiveInput(bool value)
    {
        receiveInputController.SetSameAnd(value);
    }

    /// <summary>
    /// Word objects are reused by index; extra ones are switched off at once, so they take no
    /// more keys, and destroyed.
    /// </summary>
    void UpdateText()
    {
        var mixedText = _rawText.ParseMixedText();
        actionableWords = mixedText.list.OfType<MixedTextWordMatch>().Select(word => word.wordMatch).ToList();
        text_ui.text = mixedText.ToString();

        while (_wordObjects.Count > actionableWords.Count)
        {
            var extra = _wordObjects[^1];
            _wordObjects.Remove(extra);
            extra.gameObject.SetActive(false);
            Destroy(extra.gameObject);
        }
        while (_wordObjects.Count < actionableWords.Count)
        {
            var wordObject = Instantiate(SingletonSO<GlobalRef>.I.WordObjectUIPrefab, transform);
            int index = _wordObjects.Count;
            wordObject.OnWordCompleted.AddListener(() => OnTriggered.Invoke(index));
            wordObject.receiveInputController.AddLink(receiveInputController);
            _wordObjects.Add(wordObject);
        }
        for (int i = 0; i < actionableWords.Count; i++)
        {
            _wordObjects[i].Word = actionableWords[i].PreProcessWordMatch();
        }
    }
}
