/*
 * Debug driver for pathfinding. Each frame the target transform follows the mouse. A left click
 * sends this object's PathFinder after the target, Tab destroys the object, and Space toggles the
 * global pause flag.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

public class ClickToMove : MonoBehaviour
{
    public Transform target;

    CustomCoordinate coordinate;
    MovementController movement;
    PathFinder pathfinder;
    Tween tween;
    CancellationTokenSource cts;

    PauseTokenSource pts;

    void Awake()
    {
        coordinate = GetComponent<CustomCoordinate>();
        movement = GetComponent<MovementController>();
        pathfinder = GetComponent<PathFinder>();
    }

    async UniTask Go()
    {
        // A new token source is created for every click, so each walk gets its own token.
        cts = new CancellationTokenSource();
        await pathfinder.GoToWorldHoming(target, WalkType.Normal, cts.Token);

        Debug.Log("complete");
    }

    void Update()
    {
        var mousePos = Util.MouseUtil.Get2DMousePosition();
        target.position = mousePos;

        if (Input.GetMouseButtonDown(0))
        {
            Go().Forget();
        }

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            Destroy(gameObject);
        }

        if(Input.GetKeyDown(KeyCode.Space))
        {
            SingletonSO<GlobalRef>.I.isPaused.Value = !SingletonSO<GlobalRef>.I.isPaused.Value;
        }
    }
}
