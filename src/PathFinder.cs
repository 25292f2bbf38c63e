/*
 * Walks the object along a route from the `Pathfinding` singleton, issuing one
 * `MovementController` move per waypoint. It interpolates z along the route, because the path
 * points are 2D. The homing variant restarts the route whenever the followed transform moves
 * beyond a threshold. `Stop` cancels both this walk and the underlying movement, and disabling the
 * component also calls it.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(MovementController))]
public class PathFinder : MonoBehaviour
{
    /// <summary>
    /// Distance, in world units, that the homing target may drift before the route is rebuilt.
    /// </summary>
    private const float homingDistanceThreshold = 0.1f;

    Vector2[] path;
    int currentPathIndex = 0;
    private MovementController movement;
    public UnityEvent onTargetReached = new UnityEvent();
    public bool isWalking => movement?.isWalking ?? false;
    CancellationTokenSource walkingCTS;
    CancellationTokenSource homingCTS;
    void Awake()
    {
        movement = GetComponent<MovementController>();
    }

    void OnDisable()
    {
        Stop();
    }

    public async UniTask GoToWorld(Transform target, WalkType walkType = WalkType.Normal, CancellationToken ct = default)
    {
        await GoToWorld(target.position, walkType, ct);
    }

    public async UniTask GoToWorld(Vector3 target, WalkType walkType = WalkType.Normal, CancellationToken ct = default)
    {
        Stop();

        /// Pathfinding will lead to off z distance => need to keep them.
        var startZ = transform.position.z;
        var endZ = target.z;

        // The path is computed from the current position, after `Stop` has ended any earlier walk.
        path = SingletonMB<Pathfinding>.I.FindPath(transform.position, target);
        currentPathIndex = 0;
        walkingCTS?.Dispose();
        walkingCTS = CancellationTokenSource.CreateLinkedTokenSource(ct, this.GetCancellationTokenOnDestroy());
        walkingCTS.Token.Register(Stop);
        while (path.Length != 0 && currentPathIndex < path.Length)
        {
            // The z value ramps with waypoint progress. For example, from z 0 to z 4 over four
            // points, the waypoints get z 1, 2, 3 and 4.
            var ratioDone = (float)(currentPathIndex + 1) / path.Length;
            var z = Mathf.Lerp(startZ, endZ, ratioDone);
            var pathPoint = path[currentPathIndex++];
            // The last waypoint is replaced by the exact target x and y.
            if (currentPathIndex == path.Length)
            {
                pathPoint = target;
            }
            await movement.GoToWorld(new Vector3(pathPoint.x, pathPoint.y, z), walkType, walkingCTS.Token);
        }
        // A final direct move to the full target; it also covers an empty path, where the loop
        // never runs.
        await movement.GoToWorld(target, walkType, walkingCTS.Token);
        onTargetReached.Invoke();
        Stop();
    }

    /// <summary>
    /// Each round waits out any pause and snapshots the target's position. It then races a walk to
    /// that snapshot against a watcher that fires once the target drifts more than 0.1 away. Index
    /// 0 means the walk finished first, which ends homing. Otherwise the loser is cancelled and a
    /// new walk starts toward the new position.
    /// </summary>
    public async UniTask GoToWorldHoming(Transform targetTransform, WalkType walkType = WalkType.Normal, CancellationToken ct = default)
    {
        for (; ; )
        {
            await SingletonSO<GlobalRef>.I.WaitIfPaused(ct);
            homingCTS = CancellationTokenSource.CreateLinkedTokenSource(ct, this.GetCancellationTokenOnDestroy());
            var target = targetTransform.position;
            var moveComplete = UniTask.WaitUntil(() => Vector3.Distance(target, targetTransform.position) > homingDistanceThreshold, cancellationToken: homingCTS.Token);
            var movementComplete = GoToWorld(target, walkType, homingCTS.Token);
            var mode = await UniTask.WhenAny(movementComplete, moveComplete);
            // Cancels whichever task is still running, the walk or the watcher, before the next
            // round.
            homingCTS.Cancel();
            homingCTS.Dispose();
            if (mode == 0)
            {
                break;
            }
        }
    }

    public async UniTask GoTo(CustomCoordinate target, WalkType walkType = WalkType.Normal, CancellationToken ct = default)
    {
        await GoTo(target.position, walkType, ct);
    }

    public async UniTask GoTo(Vector3 target, WalkType walkType = WalkType.Normal, CancellationToken ct = default)
    {
        // Game coordinates are converted to world space here, and `MovementController` converts
        // them back for each leg.
        await GoToWorld(CustomCoordinate.GameToWorldCoordinate(target), walkType, ct);
    }

    public void Stop()
    {
        movement.Stop();
        walkingCTS?.Cancel();
    }
}
