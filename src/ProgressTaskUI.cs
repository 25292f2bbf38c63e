/*
 * Advances a timed task only while it is being interacted with and the game isn't paused. The fill
 * bar's right anchor grows with progress, and onCompleted is raised once the time is reached.
 */
using Cysharp.Threading.Tasks;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;

public class ProgressTaskUI : MonoBehaviour
{
    public float timeToComplete = 1f;
    public UnityEvent onCompleted = new UnityEvent();

    private float _timeElapsed;

    public float timeElapsed => _timeElapsed;
    public float progress => timeToComplete > 0 ? _timeElapsed / timeToComplete : 0;
    public bool isCompleted => _timeElapsed >= timeToComplete;

    private bool _isInteracted;

    public RectTransform progressFill;

    private void OnEnable()
    {
        UpdateState();
    }

    private void Update()
    {
        if (SingletonSO<GlobalRef>.I.isPaused.Value) return;
        
        if (!_isInteracted) return;

        // Any queued chef action drops the interaction, so progress halts until StartInteract is
        // called again.
        if (SingletonMB<Chef>.I.HasNextAction())
        {
            _isInteracted = false;
            return;
        }

        if (isCompleted) return;

        // Example: timeToComplete 2 and elapsed 0.5 give a fill of 0.25. onCompleted fires only in
        // the frame that crosses the limit, because later frames return early.
        _timeElapsed += Time.deltaTime * SingletonMB<RestaurantManager>.I.GetTimeScale();

        UpdateState();

        if (isCompleted)
        {
            onCompleted.Invoke();
        }
    }

    private void UpdateState()
    {
        var size = progressFill.anchorMax;
        size.x = isCompleted ? 1 : progress;
        progressFill.anchorMax = size;
    }

    public void ResetProgress()
    {
        _timeElapsed = 0;
    }

    public void StartInteract()
    {
        _isInteracted = true;
    }
}
