/*
 * Defines a side-quest asset whose live state sits in a Runtime object obtained from
 * SideQuestManager. The asset's properties and setters forward to that runtime and fall back to
 * ACTIVE, 0 and no-op when no manager or runtime exists. The runtime moves a quest from ACTIVE to
 * SUCCESS or FAILURE only once. It adds bonus score to GlobalRef.totalSales as the count rises and
 * on success, and fires UnityEvents for each change.
 */
using I2.Loc;
using NodeCanvas.BehaviourTrees;
using RS.Util;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Level Management/Side Quest")]
public class SideQuest : ScriptableObject {
    /// <summary>
    /// DEFAULT quests only finish through SetSuccess. COUNT quests track an integer count, and
    /// PROGRESS quests track a 0 to 1 float.
    /// </summary>
    public enum Type {
        DEFAULT,
        COUNT,
        PROGRESS
    }

    public enum Status {
        ACTIVE,
        SUCCESS,
        FAILURE
    }

    /* Settings */
    public new string description = "";
    public Sprite sprite;
    public bool offsetSprite;
    public bool fullSprite;
    public LocalizedString localizedDescription;
    public Type type = Type.COUNT;
    public int maxCount = 1;
    public bool autoComplete = true;
    public int bonusScoreCount = 5;
    public int bonusScoreComplete = 50;
    public BehaviourTree customScript;

    /// <summary>
    /// COUNT quests add a per-count bonus for every step. For example, maxCount 3, bonusScoreCount
    /// 5 and bonusScoreComplete 50 give 50 + 3 × 5 = 65. Other types only earn the completion
    /// bonus.
    /// </summary>
    public int maxBonusScore {
        get {
            if (type == Type.COUNT) {
                return bonusScoreComplete + (maxCount * bonusScoreCount);
            } else {
                return bonusScoreComplete;
            }
        }
    }

    /// <summary>
    /// Looked up on every access, so it is null whenever no SideQuestManager instance exists.
    /// </summary>
    public Runtime runtime => SingletonMB<SideQuestManager>.I?.GetRuntime(this);
    public Status status => runtime?.status ?? Status.ACTIVE;
    public int count => runtime?.count ?? 0;
    public float progress => runtime?.progress ?? 0;
    /// <summary>
    /// The plain description is used when the localized string is empty.
    /// </summary>
    public string GetDescription() {
        if (MiscUtil.IsEmpty(localizedDescription)) {
            return description;
        } else {
            return localizedDescription.ToString();
        }
    }
    public void SetCount(int value) => runtime?.SetCount(value);
    public void AddCount(int value = 1) => runtime?.AddCount(value);
    public void RemoveCount(int value = 1) => runtime?.RemoveCount(value);
    public void SetProgress(float value) => runtime?.SetProgress(value);
    public void SetSuccess(bool isSuccess) {
        if (isSuccess) {
            runtime?.SetSuccess();
        } else {
            runtime?.SetFailure();
        }
    }

    public class Runtime {
        public SideQuest sideQuest;
        public int count { get; private set; }
        public Status status;
        private float _progress;
        /// <summary>
        /// For COUNT, count 3 of maxCount 4 gives 0.75. A maxCount of 0 or less yields 0 to avoid
        /// dividing by zero.
        /// </summary>
        public float progress {
            get {
                switch (sideQuest.type) {
                    case Type.DEFAULT:
                        return 0;
                    case Type.COUNT:
                        if (sideQuest.maxCount <= 0) {
                            return 0;
                        }
                        return (float)count / sideQuest.maxCount;
                    case Type.PROGRESS:
                        return _progress;
                    default:
                        return 0;
                }
            }
        }

        /* Events */
        public UnityEvent OnSuccess = new();
        public UnityEvent OnFailure = new();
        public UnityEvent OnStatusChanged = new();
        public UnityEvent OnCountChanged = new();
        public UnityEvent OnProgressChanged = new();

        public Runtime(SideQuest sideQuest) {
            this.sideQuest = sideQuest;
        }

        /// <summary>
        /// The guard keeps the completion bonus and the events from firing more than once once the
        /// quest has left ACTIVE.
        /// </summary>
        public void SetSuccess() {
            if (status != Status.ACTIVE) {
                return;
            }
            status = Status.SUCCESS;
            SingletonSO<GlobalRef>.I.totalSales.Value += sideQuest.bonusScoreComplete;
            OnSuccess.Invoke();
            OnStatusChanged.Invoke();
            EventBus<SideQuestCompleteEvent>.Raise(new SideQuestCompleteEvent() { SideQuest = this.sideQuest });
        }

        public void SetFailure() {
            if (status != Status.ACTIVE) {
                return;
            }
            status = Status.FAILURE;
            OnFailure.Invoke();
            OnStatusChanged.Invoke();
        }

        /// <summary>
        /// The value is clamped to 0..maxCount and score changes by the clamped difference, which
        /// can be negative. For example, maxCount 3, count 1 and SetCount(5) store 3 and add (3 −
        /// 1) × 5 = 10. Auto-complete then calls SetSuccess for the completion bonus. The events
        /// fire even when the count did not change.
        /// </summary>
        public void SetCount(int value) {
            if (status != Status.ACTIVE) {
                return;
            }
            if (sideQuest.type != Type.COUNT) {
                return;
            }
            int before = count;
            count = Mathf.Clamp(value, 0, sideQuest.maxCount);
            SingletonSO<GlobalRef>.I.totalSales.Value += (count - before) * sideQuest.bonusScoreCount;
            OnCountChanged.Invoke();
            OnProgressChanged.Invoke();
            if (sideQuest.autoComplete) {
                if (count == sideQuest.maxCount) {
                    SetSuccess();
                }
            }
        }

        /// <summary>
        /// Goes through SetCount, so the same clamping, scoring and status checks apply.
        /// </summary>
        public void AddCount(int value = 1) => SetCount(count + value);
        public void RemoveCount(int value = 1) => SetCount(count - value);

        public void SetProgress(float value) {
            if (status != Status.ACTIVE) {
                return;
            }
            if (sideQuest.type != Type.PROGRESS) {
                return;
            }
            // Clamp01 returns exactly 1 for any value of 1 or more, so the exact equality check
            // below completes the quest in that case.
            _progress = Mathf.Clamp01(value);
            OnProgressChanged.Invoke();
            if (sideQuest.autoComplete) {
                if (_progress == 1) {
                    SetSuccess();
                }
            }
        }
    }
}
