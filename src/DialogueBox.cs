/*
 * A dialogue bubble prefab that shows a speaker name and a text whose words can be triggered by
 * the player. Its Show and Hide coroutines fade and slide its CanvasGroup. Callers create it with
 * Spawn, pass a handler that receives the index of the triggered word entry, and end it with
 * Close.
 */
using System;
using TMPro;
using UnityEngine;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using DG.Tweening;
using WordMatch;
using UnityEngine.Events;

public class DialogueBox : MonoBehaviour
{
    [SerializeField] private TMP_Text nameObject;
    [SerializeField] private TextWithWordObject dialogueObject;
    [SerializeField] private CanvasGroup cg;

    /// <summary>
    /// These static tuning values are shared by every box. fadeDuration is in seconds and
    /// slideDistance is in local units.
    /// </summary>
    public static float fadeDuration = 0.2f;
    public static float slideDistance = 0.2f;
    public static float DialogueBoxHeight = 1.5f;
    /// <summary>
    /// StoryManager puts a new box this far above the actor's head position.
    /// </summary>
    public static float DialogueBoxHeightFromHead = 0.5f;
    public static float WordObjectScale = 0.6f;

    /// <summary>
    /// A one-shot callback. OnTriggeredHandler clears it after its first call, so later triggers on
    /// the same box do nothing.
    /// </summary>
    private Action<int> selectionHandler;

    /// <summary>
    /// The story player checks this count to choose between waiting for a word trigger and waiting
    /// for a plain input.
    /// </summary>
    public List<WordMatchBase> actionableWords => dialogueObject.actionableWords;

    /// <summary>
    /// The trigger listener is added on enable and removed on disable, so a hidden box does not
    /// react to triggers.
    /// </summary>
    private void OnEnable()
    {
        dialogueObject.OnTriggered.AddListener(OnTriggeredHandler);
    }

    private void OnDisable()
    {
        dialogueObject.OnTriggered.RemoveListener(OnTriggeredHandler);
    }

    private void OnTriggeredHandler(int index)
    {
        selectionHandler?.Invoke(index);
        selectionHandler = null;
    }

    /// <summary>
    /// The box is activated before tweening so that it is visible. It slides up from -slideDistance
    /// to 0 while alpha goes from 0 to 1.
    /// </summary>
    public async UniTask Show()
    {
        gameObject.SetActive(true);
        SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Narrative.DialogueOpen);
        // SetLink ties the tweens to this object, and the destroy token cancels the await if the
        // box is destroyed while animating.
        Sequence seq = DOTween.Sequence().SetLink(gameObject);
        seq.Join(cg.DOFade(1, fadeDuration).From(0).SetEase(Ease.OutCubic));
        seq.Join(cg.transform.DOLocalMoveY(0, fadeDuration).From(-slideDistance).SetEase(Ease.OutCubic));
        await seq.WithCancellation(this.GetCancellationTokenOnDestroy());
    }

    /// <summary>
    /// Hide runs the reverse motion, moving up to slideDistance while alpha goes from 1 to 0, and
    /// deactivates the box only after the tween ends.
    /// </summary>
    public async UniTask Hide()
    {
        Sequence seq = DOTween.Sequence().SetLink(gameObject);
        seq.Join(cg.DOFade(0, fadeDuration).From(1).SetEase(Ease.OutCubic));
        seq.Join(cg.transform.DOLocalMoveY(slideDistance, fadeDuration).From(0).SetEase(Ease.OutCubic));
        await seq.WithCancellation(this.GetCancellationTokenOnDestroy());
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Close waits for the hide animation before destroying the object, so callers that await it
    /// see the full fade.
    /// </summary>
    public async UniTask Close()
    {
        await Hide();
        Destroy(this.gameObject);
    }

    /// <summary>
    /// An empty or null name hides the name label, so narrator-like lines show no empty tag.
    /// </summary>
    public void SetName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            HideName();
            return;
        }
        this.nameObject.text = name;
        ShowName();
    }

    public void HideName()
    {
        nameObject.gameObject.SetActive(false);
    }

    public void ShowName()
    {
        nameObject.gameObject.SetActive(true);
    }

    /// <summary>
    /// Passing a null handler here also clears any handler set earlier.
    /// </summary>
    public void SetDialogue(string dialogue)
    {
        SetDialogue(dialogue, null);
    }
    public void SetDialogue(string dialogue, Action<int> selectionHandler)
    {
        this.selectionHandler = selectionHandler;
        this.dialogueObject.rawText = dialogue;
    }

    public static DialogueBox Spawn(string name, string dialogue, Transform parent)
    {
        return Spawn(name, dialogue, parent, null);
    }
    /// <summary>
    /// Show is started but not awaited, so the box is returned while it is still fading in and the
    /// caller can place it at once.
    /// </summary>
    public static DialogueBox Spawn(string name, string dialogue, Transform parent, Action<int> selectionHandler)
    {
        var dialogueBox = Instantiate(SingletonSO<GlobalRef>.I.DialogueBoxPrefab, parent);
        dialogueBox.SetName(name);
        dialogueBox.SetDialogue(dialogue, selectionHandler);
        dialogueBox.Show().Forget();
        return dialogueBox;
    }
}
