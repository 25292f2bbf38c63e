using System;
using System.Threading;
using Core.Dish;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The cook the player commands. Walks and waits run one after another from a queue, on the actor
/// of the level's chef character; this object follows that actor, so rats home in on it and the
/// recipe visualizer rides along.
/// </summary>
public class Chef : SingletonSceneMB<Chef>
{
    public RecipeVisualizer recipeVisualizer;

    public Actor actor { get; private set; }

    CharacterSO _character;
    readonly AsyncQueue _queue = new AsyncQueue();

    private void LateUpdate()
    {
        if (actor) transform.position = actor.transform.position;
    }

    /// <summary>
    /// Hides the current chef's actor and shows the character's one; null leaves no chef.
    /// </summary>
    public void SetChef(CharacterSO character)
    {
        if (actor) actor.gameObject.SetActive(false);
        _character = character;
        actor = character?.GetOrSpawn(character.name);
        if (!actor) return;
        actor.gameObject.SetActive(true);
        UpdateSpeed();
    }

    public void SetToWorld(Transform target)
    {
        actor.SetToWorld(target);
        transform.position = actor.transform.position;
    }

    public void UpdateSpeed()
    {
        actor.walkSpeed = SingletonMB<SideQuestManager>.I.movementMod.Apply(_character.WalkSpeed);
    }

    /// <summary>
    /// The returned task completes when the queued task has run; ct and CancelAllTasks cancel it.
    /// </summary>
    UniTask Queue(Func<CancellationToken, UniTask> task, CancellationToken ct)
    {
        return _queue.Queue(queueCt => task(AsyncUtil.Combine(ct, queueCt)));
    }

    public UniTask GoToPOI(PointOfInterest poi, CancellationToken ct = default)
    {
        return Queue(token => actor.GoToPOI(poi, ct: token), ct);
    }

    /// <summary>
    /// Actor.GoToWorld already stops at the target's PointOfInterest when it has one.
    /// </summary>
    public UniTask GoToWorld(Transform target, CancellationToken ct = default)
    {
        return Queue(token => actor.GoToWorld(target, ct: token), ct);
    }

    public UniTask GoToWorldPOI(Transform target, CancellationToken ct = default)
    {
        return GoToWorld(target, ct);
    }

    /// <summary>
    /// Counts restaurant time, so it stands still while paused and follows the time scale.
    /// </summary>
    public UniTask WaitForSeconds(float seconds, CancellationToken ct = default)
    {
        return Queue(token => AsyncUtil.WaitRestaurantTime(seconds, token), ct);
    }

    public bool HasNextAction()
    {
        return _queue.HasNext();
    }

    public void CancelAllTasks()
    {
        _queue.CancelAllTasks();
    }

    /// <summary>
    /// Aims at the target, fires (onShot), then lowers the gun. It does not wait in the queue.
    /// </summary>
    public async UniTask ShotGunSequence(Transform target, Func<UniTask> onShot)
    {
        await actor.AimGun(target);
        await onShot();
        await actor.HideGun();
    }
}
