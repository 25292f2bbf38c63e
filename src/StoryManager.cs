/*
 * A singleton that plays compiled Ink stories as cutscenes or quest scenes. PlayStory moves the
 * story to a named path and continues it line by line, and ParseDialogue turns each line into a
 * command, which goes to the gameplay command system, or dialogue, which is shown in a bubble over
 * the actor or as screen narration. Choices are shown as one bubble over the main actor, or over
 * the last speaker if there is none. Skip or the caller's token cancels the run, and the finally
 * block always clears the playing flag and raises the completion events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DG.Tweening;
using FMODUnity;
using I2.Loc;
using Ink.Runtime;
using UnityEngine;
using Cinemachine;
using Cysharp.Threading.Tasks;
using Sirenix.Utilities;
using UnityEngine.Events;
using Sirenix.OdinInspector;

public class StoryManager : SingletonMB<StoryManager>
{
    /// <summary>
    /// Replaced by the PlayStory and PlaySetup overloads, while InitInkStory builds a fresh Story
    /// from it.
    /// </summary>
    [SerializeField] private TextAsset inkAsset;
    private StoryContextRef rootContextRef;
    /// <summary>
    /// The starting node for location lookups. It is copied from rootContextRef only in
    /// InitInkStory.
    /// </summary>
    private Transform currentContextRef;
    private static CinemachineBlendDefinition cutBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.Cut, 0f);
    private CinemachineBrain cinemachineBrain;
    private CinemachineBrainEvent cinemachineBrainEvent;
    private Tween _typeWriterTween;
    /// <summary>
    /// The time in seconds that a line or choice stays up outside cutscenes before the story
    /// advances on its own.
    /// </summary>
    public float dialogueDuration = 2f;

    /// <summary>
    /// Next raises this event and WaitInput awaits its next invocation, which is how a plain line
    /// is advanced.
    /// </summary>
    public UnityEvent OnDefaultTrigger = new UnityEvent();
    public UnityEvent OnStoryComplete = new UnityEvent();
    public UnityEvent OnStartWaitInput = new UnityEvent();
    public UnityEvent OnStopWaitInput = new UnityEvent();

    private Story _inkStory;
    private Actor mainActor;
    public Actor lastActor;
    private bool _isPlayingStory;
    /// <summary>
    /// Linked to the caller's token for each run, so that Skip and outside cancellation both end
    /// the same loop.
    /// </summary>
    private CancellationTokenSource skipTokenSource;
    public bool isPlayingStory => _isPlayingStory;

    private Dictionary<string, Func<List<string>,CancellationToken, UniTask>> _actions = new Dictionary<string, Func<List<string>,CancellationToken, UniTask>>();
    
    private List<Actor> _actors = new List<Actor>();

    /// <summary>
    /// The story is built from the serialized asset at awake, but locations only resolve once a
    /// context ref has been set and InitInkStory runs again, as every PlayStory call does.
    /// </summary>
    protected override void SingletonAwakened()
    {
        InitInkStory();
        cinemachineBrain = FindObjectOfType<CinemachineBrain>();
        cinemachineBrainEvent = cinemachineBrain.GetComponent<CinemachineBrainEvent>();
    }

    #region StoryIOSetup

    public void SetMainActor(Actor actor)
    {
        mainActor = actor;
    }
    /// <summary>
    /// Takes effect for lookups only at the next InitInkStory call.
    /// </summary>
    public void SetStoryContextRef(StoryContextRef contextRef)
    {
        rootContextRef = contextRef;
    }

    #endregion

    #region Getter

    public Sprite GetSprite(string value)
    {
        return SingletonSO<GlobalRef>.I.spriteLibrary.GetSprite(value);
    }

    /// <summary>
    /// Returns null when no character has this name. Otherwise the character's existing actor is
    /// used or a new one is spawned.
    /// </summary>
    public Actor GetActor(string value)
    {
        return SingletonSO<GlobalRef>.I.GetCharacterByName(value)?.GetOrSpawn(value);
    }

    /// <summary>
    /// Looks for the name under the current context, then under each parent in turn, up to and
    /// including the root. For example, with current Root/Room/Table and value "Door", it tries
    /// Table, then Room, then Root, and then stops. The walk expects the current context to sit
    /// under the root.
    /// </summary>
    public Transform GetLocation(string value)
    {
        Transform currentContext = currentContextRef;
        Transform location = null;
        
        while (location == null)
        {
            location = currentContext.transform.Find(value);

            if (currentContext == rootContextRef.transform)
            {
                break;
            }
            else
            {
                currentContext = currentContext.transform.parent;
            }
        }

        if (location == null)
        {
            Debug.LogWarning($"Location named {value} is not found");
        }
        return location;
    }
    #endregion

    #region StoryPlayback

    /// <summary>
    /// Starts from the empty path and is tied to this object's lifetime. The call is not awaited.
    /// </summary>
    public void Play()
    {
        PlayStory("", this.GetCancellationTokenOnDestroy()).Forget();
    }

    public void Next()
    {
        OnDefaultTrigger.Invoke();
    }

    /// <summary>
    /// Cancelling the linked source ends the playback loop and any line that is waiting.
    /// </summary>
    public void Skip()
    {
        if (_isPlayingStory && skipTokenSource != null)
        {
            skipTokenSource.Cancel();
        }
    }

    /// <summary>
    /// The start and stop events bracket the wait so that a UI can show a continue prompt while
    /// input is expected.
    /// </summary>
    public async UniTask WaitInput(CancellationToken ct = default(CancellationToken))
    {
        OnStartWaitInput.Invoke();
        await OnDefaultTrigger.OnInvokeAsync(ct);
        OnStopWaitInput.Invoke();
    }

    private BaseStoryLine ParseDialogue(string dialogue)
    {
        BaseStoryLine line = null;

        line = ActionLine.Parse(dialogue);
        if (line != null) return line;

        line = DialogueLine.Parse(dialogue);
        if (line != null) return line;

        line = BaseStoryLine.Parse(dialogue);
        
        return line;
    }

    /// <summary>
    /// Each call builds a new Story, so state from any earlier run is dropped. Ink warnings and
    /// errors go to the Unity log.
    /// </summary>
    private void InitInkStory()
    {
        if (inkAsset == null)
        {
            return;
        }

        _inkStory = new Story(inkAsset.text);
        _inkStory.onError += (msg, type) =>
        {
            if (type == Ink.ErrorType.Warning)
                Debug.LogWarning(msg);
            else
                Debug.LogError(msg);
        };

        currentContextRef = rootContextRef != null ? rootContextRef.transform : null;
    }

    /// <summary>
    /// Uses the JSON for the current language. A missing translation leaves inkAsset null, and the
    /// guard in PlayStory then skips playback.
    /// </summary>
    public UniTask PlayStory(InkleTranslated inkAsset, string stringPath = "", CancellationToken ct = default(CancellationToken))
    {
        if (inkAsset == null) return UniTask.CompletedTask;
        return this.PlayStory(inkAsset.GetCurrentJson(), stringPath, ct);
    }

    public UniTask PlayStory(TextAsset inkAsset, string stringPath = "", CancellationToken ct = default(CancellationToken))
    {
        this.inkAsset = inkAsset;
        return this.PlayStory(stringPath, ct);
    }

    public async UniTask PlayStory(string stringPath = "", CancellationToken ct = default(CancellationToken))
    {
        // Nothing plays when there is no asset, or when a cutscene is active while cutscenes are
        // being prevented.
        if (inkAsset == null || (SingletonSO<GlobalRef>.I.isCutscene.Value && SingletonSO<GlobalRef>.I.PreventCutscene.Value ))
        {
            return;
        }

        // Only one run at a time, so a second call returns at once without waiting for the first.
        if (_isPlayingStory)
        {
            Debug.LogWarning("Story already played!");
            return;
        }

        // The story is rebuilt before the path check because the check and the jump both use the
        // new story.
        InitInkStory();

        // An unknown path returns before the playing flag is set, so OnStoryComplete is not raised
        // in that case.
        if (!CheckPathExists(stringPath)) return;
        _inkStory.ChoosePathString(stringPath);
        
        _isPlayingStory = true;
        OnStopWaitInput.Invoke();

        // From here on, ct is the linked token, so Skip cancels everything below as well as what
        // the caller cancels.
        skipTokenSource = CancellationTokenSource.CreateLinkedTokenSource(ct);
        ct = skipTokenSource.Token;
        ResetAll();
        try
        {
            while (_inkStory != null && !ct.IsCancellationRequested)
            {
                if (_inkStory.canContinue)
                {
                    string dialogue = _inkStory.Continue();
                    // Blank or whitespace-only output from Ink is skipped, with no box and no
                    // wait.
                    if (!string.IsNullOrWhiteSpace(dialogue))
                    {
                        var path = _inkStory.state.previousPointer.container.path;
                        var tags = _inkStory.currentTags;
                        var line = ParseDialogue(dialogue);
                        await Output(line, ct);
                    }
                }
                else if (_inkStory.currentChoices.Count > 0)
                {
                    //selection
                    var act = mainActor ?? lastActor;
                    // Returning here still runs the finally block, so the completion events fire
                    // even though no choice was shown.
                    if (act == null)
                    {
                        Debug.LogWarning("No Actor for Options");
                        return;
                    }
                    UniTaskCompletionSource<int> utcs = new UniTaskCompletionSource<int>();
                    string text = "";
                    // The choices are joined one per line, e.g. "Yes\nNo", and the box reports the
                    // index of the triggered entry, which goes straight to ChooseChoiceIndex.
                    for (int i = 0; i < _inkStory.currentChoices.Count; i++)
                    {
                        if(i>0)text+="\n";
                        var choice = _inkStory.currentChoices[i];
                        var path = _inkStory.state.previousPointer.container.path;
                        var tags = choice.tags;
                        text += choice.text;
                    }
                    
                    DialogueBox dialogueBox = DialogueBox.Spawn(GetActorLocalizedName(act.name), text, act.transform, index =>
                    {
                        // TrySetResult keeps only the first trigger and ignores any later one.
                        utcs.TrySetResult(index);
                    });
                    dialogueBox.transform.position = act.headPosition.position + Vector3.up*DialogueBox.DialogueBoxHeightFromHead;


                    try
                    {
                        int selectedIndex = -1;
                        // In a cutscene the player must trigger a choice. Otherwise, after
                        // dialogueDuration (2 s by default), the first choice is taken.
                        if (SingletonSO<GlobalRef>.I.isCutscene.Value)
                        { 
                            selectedIndex = await utcs.Task.AttachExternalCancellation(ct);
                        }
                        else
                        {
                            await UniTask.Delay(TimeSpan.FromSeconds(dialogueDuration),false,PlayerLoopTiming.Update,ct);
                            selectedIndex = 0;
                        }
                        await dialogueBox.Close();
                        _inkStory.ChooseChoiceIndex(selectedIndex);
                    }
                    catch
                    {
                        if (dialogueBox != null)
                        {
                            Destroy(dialogueBox.gameObject);
                        }
                    }
                }
                else
                {
                    // No more content and no choices means the story has ended.
                    break;
                }
            }
        }
        finally
        {
            // Runs on normal end, early return, cancellation or exception, so isPlayingStory
            // cannot stay stuck at true.
            _isPlayingStory = false;
            OnStopWaitInput.Invoke();
            OnStoryComplete.Invoke();
        }
    }

    public void ResetAll()
    {
        Command.StageCommand.ResetCameraDuration();
    }

    /// <summary>
    /// Falls back to the raw name when no character entry matches.
    /// </summary>
    public string GetActorLocalizedName(string actorName)
    {
        return SingletonSO<GlobalRef>.I.GetCharacterByName(actorName)?.localizedName.ToString() ?? actorName;
    }
    #endregion

    #region QuestAreaHandling

    /// <summary>
    /// Like PlayStory, this picks the JSON for the current language and does nothing without one.
    /// </summary>
    public void PlaySetup(InkleTranslated inkAsset)
    {
        if (inkAsset == null) return;
        this.PlaySetup(inkAsset.GetCurrentJson());
    }
    public void PlaySetup(TextAsset inkAsset)
    {
        this.inkAsset = inkAsset;
        this.PlaySetup();
    }
    /// <summary>
    /// Runs the "Setup" knot to its end within one call and does not set the playing flag. Each
    /// line's output is started without waiting, so all setup commands begin in the same frame and
    /// choices are not handled.
    /// </summary>
    public void PlaySetup()
    {
        if (inkAsset == null)
        {
            return;
        }

        InitInkStory();

        if (!CheckPathExists("Setup")) return;
        _inkStory.ChoosePathString("Setup");

        while (_inkStory.canContinue)
        {
            string dialogue = _inkStory.Continue();
            BaseStoryLine line = ParseDialogue(dialogue);
            Output(line).Forget();
        }
    }

    /// <summary>
    /// Quest scenes live under the Quest knot, e.g. "Q3" plays "Quest.Q3".
    /// </summary>
    public async UniTask PlayQuest(string questName)
    {
        await PlayStory("Quest."+questName);
    }

    /// <summary>
    /// Converts a zero-based index, so index 0 with before set plays "Quest.Q1_before".
    /// </summary>
    public async UniTask PlayQuestZeroIndex(int index, bool before = false)
    {
        string path = $"Q{index+1}";
        if (before) path += "_before";
        await PlayQuest(path);
    }

    public async UniTask PlayQuest(int index, bool before = false)
    {
        string path = $"Q{index}";
        if (before) path += "_before";
        await PlayQuest(path);
    }
    #endregion

    #region InkStoryUtils
    /// <summary>
    /// A path counts as existing only when Ink resolves it to real content. Without a built story
    /// the answer is false.
    /// </summary>
    public bool CheckPathExists(string path)
    {
        if (_inkStory != null)
        {
            return _inkStory.ContentAtPath(new Ink.Runtime.Path(path)).correctObj != null;
        }
        return false;
    }


    #endregion

    #region StoryInterpret

    /// <summary>
    /// Commands go to the gameplay command system. A command marked with "!" is started but not
    /// awaited, so the story moves on while it runs.
    /// </summary>
    private async UniTask Output(BaseStoryLine line, CancellationToken ct = new CancellationToken())
    {
        if (line is ActionLine action)
        {
            var task = Command.GameplayCommand.ExecuteCommand(action.commandLine).AttachExternalCancellation(ct);
            if (action.isWaitToComplete)
            {
                await task;
            }
        }
        else if (line is DialogueLine dialogue)
        {
            // A line without a speaker goes to the full-screen narration instead of a bubble.
            if (string.IsNullOrEmpty(dialogue.actor))
            {
                await NarratorSay(dialogue.dialogue,ct);
            }
            else
            {
                Actor act = GetActor(dialogue.actor);
                // An unknown speaker is logged and its line is skipped, so the story continues.
                if (act == null)
                {
                    Debug.LogWarning($"No actor named {dialogue.actor}");
                }
                else
                {
                    // Remembered so that later choices can appear over this speaker when there is
                    // no main actor.
                    lastActor = act;

                    UniTaskCompletionSource utcs = new UniTaskCompletionSource();
                    DialogueBox dialogueBox = DialogueBox.Spawn(GetActorLocalizedName(dialogue.actor), dialogue.dialogue, act.transform,index =>
                    {
                        utcs.TrySetResult();
                    });
                    dialogueBox.transform.position = act.headPosition.position + Vector3.up*DialogueBox.DialogueBoxHeightFromHead;

                    try
                    {
                        if (SingletonSO<GlobalRef>.I.isCutscene.Value)
                        {
                            // In a cutscene, a line with actionable words waits until one is
                            // triggered, and other lines wait for Next.
                            if (dialogueBox.actionableWords.Count > 0)
                            {
                                await utcs.Task.AttachExternalCancellation(ct);
                            }
                            else
                            {
                                await WaitInput(ct);
                            }
                        }
                        else
                        {
                            await UniTask.Delay(TimeSpan.FromSeconds(dialogueDuration),false,PlayerLoopTiming.Update,ct);
                        }
                        await dialogueBox.Close();
                    }
                    finally
                    {
                        // Covers cancellation, when Close was not reached, by removing the box at
                        // once.
                        if (dialogueBox != null)
                        {
                            Destroy(dialogueBox.gameObject);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The narration is hidden even when the wait is cancelled. The cancellation is then raised
    /// again so that the caller's loop stops.
    /// </summary>
    private async UniTask NarratorSay(string dialogue, CancellationToken ct)
    {
        try
        {
            await ScreenFXManager.I.ShowNarration(dialogue);
            await WaitInput(ct);
        }
        finally
        {
            await ScreenFXManager.I.HideNarration();
            ct.ThrowIfCancellationRequested();
        }
    }
    #endregion
}
