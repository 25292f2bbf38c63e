/*
 * Moves the object's `CustomCoordinate` position toward a target at `speed` units per second. It
 * mirrors walking, facing and speed into Animator parameters. All `GoTo`/`GoToWorld` overloads
 * convert their target to game coordinates and reach one loop. Each new walk cancels the previous
 * one through `Stop`, and a walk ends on arrival, on cancellation, or on destroy. Movement and
 * animation freeze while the global pause is on, unless `forceMove` is set.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(CustomCoordinate))]
[RequireComponent(typeof(Animator))]
public class MovementController : MonoBehaviour
{
    Animator animator;
    const string paramIsFacingLeft = "IsFacingLeft";
    const string paramIsWalking = "IsWalking";
    const string paramWalkingSpeed = "WalkingSpeed";
    const string paramDirect = "Direct";

    /// <summary>
    /// Horizontal gaps within 0.1 leave facing unchanged; for example, a deltaX of 0.05 causes no
    /// flip.
    /// </summary>
    const float flipThreshold = 0.1f;

    [SerializeField]
    private float _speed = 5f;
    public float speed
    {
        get => _speed;
        set
        {
            _speed = value;
            if (animator != null)
            {
                animator.SetFloat(paramWalkingSpeed, _speed);
            }
        }
    }
    public CustomCoordinate coordinate { get; private set; }
    public Vector3 currentTarget { get; private set; }
    public bool isWalking
    {
        get => animator != null ? animator.GetBool(paramIsWalking) : false;
        private set
        {
            if (animator != null)
            {
                animator.SetBool(paramIsWalking, value);
            }
        }
    }
    /// <summary>
    /// A transition on Animator layer 1 counts as a flip in progress.
    /// </summary>
    public bool isFlipping => animator?.IsInTransition(1) ?? false;
    private bool _forceMove;
    public bool forceMove
    {
        get => _forceMove;
        set
        {
            _forceMove = value;
            // Re-evaluates the animator speed so forced movement animates during a pause.
            OnPauseChanged();
        }
    }

    bool _isFacingLeft;
    public bool isFacingLeft
    {
        get => _isFacingLeft;
        private set
        {
            _isFacingLeft = value;
            if (animator != null)
            {
                animator.SetBool(paramIsFacingLeft, _isFacingLeft);
            }
        }
    }
    public WalkType walkType { get; private set; }
    public UnityEvent onTargetReached = new UnityEvent();
    CancellationTokenSource walkingCTS;

    void Awake()
    {
        coordinate = GetComponent<CustomCoordinate>();
        animator = GetComponent<Animator>();
        SingletonSO<GlobalRef>.I.isPaused.Changed.Register(OnPauseChanged);
    }

    void OnEnable()
    {
        // The self-assignments run the setters, which write the cached values into the Animator
        // parameters each time the component is enabled.
        isFacingLeft = isFacingLeft;
        isWalking = isWalking;
        speed = speed;
    }

    void OnDestroy()
    {

        SingletonSO<GlobalRef>.I.isPaused.Changed.Unregister(OnPauseChanged);
    }

    void OnPauseChanged()
    {
        // Animator speed 0 freezes the animation while paused, unless movement is forced.
        animator.speed = SingletonSO<GlobalRef>.I.isPaused.Value && !forceMove ? 0 : 1;
    }

    void OnValidate()
    {
        // Pushes an inspector edit of speed into the Animator.
        speed = speed;
    }

    public async UniTask GoToWorld(Transform target, WalkType walkType = WalkType.Normal, CancellationToken ct = default)
    {
        await GoToWorld(target.position, walkType, ct);
    }

    public async UniTask GoToWorld(Vector3 target, WalkType walkType = WalkType.Normal, CancellationToken ct = default)
    {
        await GoTo(CustomCoordinate.WorldToGameCoordinate(target), walkType, ct);
    }

    public async UniTask GoTo(CustomCoordinate target, WalkType walkType = WalkType.Normal, CancellationToken ct = default)
    {
        await GoTo(target.position, walkType, ct);
    }

    public async UniTask GoTo(Vector3 target, WalkType walkType = WalkType.Normal, CancellationToken ct = default)
    {
        // Cancels any earlier walk, so its pending `Yield` ends with cancellation before the new
        // target is set.
        Stop();
        currentTarget = target;
        isWalking = true;
        this.walkType = walkType;
        walkingCTS?.Dispose();
        // The walk stops if either the caller's token or this object's destruction cancels.
        walkingCTS = CancellationTokenSource.CreateLinkedTokenSource(ct, this.GetCancellationTokenOnDestroy());
        // Any cancellation clears `isWalking` via `Stop`.
        walkingCTS.Token.Register(Stop);

        for (; ; )
        {
            // While paused and not forced, the loop only yields, keeping the walk alive without
            // moving.
            if (!SingletonSO<GlobalRef>.I.isPaused.Value || forceMove)
            {
                // `Strafe` keeps the current facing. `Moonwalk` inverts the gap, so the character
                // faces away from its direction of travel.
                if (this.walkType != WalkType.Strafe)
                {
                    var deltaX = currentTarget.x - coordinate.position.x;
                    if (this.walkType == WalkType.Moonwalk)
                    {
                        deltaX = -deltaX;
                    }
                    // Not awaited, so the flip animation runs while movement continues.
                    SetFacing(deltaX).Forget();
                }
                // `MoveTowards` never overshoots, so the exact equality check below is eventually
                // met. For example, speed 5 at a deltaTime of 0.02 moves 0.1 per frame.
                coordinate.position = Vector3.MoveTowards(coordinate.position, currentTarget, speed * Time.deltaTime);
                if (coordinate.position == currentTarget)
                {
                    // Listeners run before `Stop`. The `break` leaves the loop before the
                    // cancelled token's `Yield` is reached.
                    onTargetReached.Invoke();
                    Stop();
                    break;
                }
            }
            await UniTask.Yield(walkingCTS.Token);
        }

    }

    public async UniTask SetFaceLeft(bool animated = true)
    {
        await SetFacing(true, animated);
    }

    public async UniTask SetFaceRight(bool animated = true)
    {
        await SetFacing(false, animated);
    }

    public async UniTask SetFacing(float deltaX, bool animated = true)
    {
        // Only gaps larger than `flipThreshold` lead to a facing change; smaller ones return at
        // once.
        if (Mathf.Abs(deltaX) > flipThreshold)
        {
            await SetFacing(deltaX < 0, animated);
        }
    }

    public async UniTask SetFacing(bool left, bool animated = true)
    {
        if (animator)
        {
            if (animated)
            {
                // An animated change clears any pending `Direct` trigger; only an unanimated
                // change sets it.
                animator.ResetTrigger(paramDirect);
            }
            else
            {
                animator.SetTrigger(paramDirect);
            }
        }
        isFacingLeft = left;
        if (animated)
        {
            // Waits until the layer 1 transition finishes, ending early if the object is
            // destroyed.
            await UniTask.WaitUntil(() => !isFlipping, cancellationToken: this.GetCancellationTokenOnDestroy());
        }


    }

    public void Stop()
    {
        isWalking = false;
        // Cancelling triggers the registered `Stop` again; at that point `isWalking` is already
        // false.
        walkingCTS?.Cancel();
    }
}
