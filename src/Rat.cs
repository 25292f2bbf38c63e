/*
 * A rat enemy. It appears at the restaurant door, walks to the chef, and takes the dish in tray
 * slot 0; if there is none, it takes a money penalty from total sales. Then it walks back out and
 * destroys itself. Awake wires sound effects onto its UnityEvents and registers DestroyedByWord as
 * its word object's completion check. If the word is completed first, the shot returns the dish to
 * the tray, refunds any money, counts the kill and destroys the rat.
 */
using System;
using System.Threading;
using Core;
using Core.Dish;
using Core.Words;
using Cysharp.Threading.Tasks;
using RS;
using FMODUnity;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(PathFinder), typeof(MovementController), typeof(CustomCoordinate))]
public class Rat : MonoBehaviour
{
    private PathFinder pathfinder = null!;
    private MovementController movement = null!;
    private CustomCoordinate coordinate = null!;
    /// <summary>
    /// Dish taken from the tray; stays null when slot 0 was empty, and DestroyedByWord checks it to
    /// decide whether to give a dish back.
    /// </summary>
    private FinalNode? _item = null;
    /// <summary>
    /// Amount actually taken from total sales; stays 0 when sales were below the penalty, so
    /// nothing is shown or refunded.
    /// </summary>
    private int _money = 0;

    public UnityEvent onMouseAppear = new();
    public UnityEvent onMouseSteal = new();
    public UnityEvent onMouseDie = new();
    public UnityEvent onMouseDisappear = new();

    public IntVariable ratKilled = null!;
    public SpriteRenderer foodSR = null!;
    public Sprite moneySprite = null!;
    public Animator ratShotAnimator = null!;

    public EventReference sfxMouseAppear;
    public EventReference sfxMouseSteal;
    public EventReference sfxMouseDie;

    public WordObject wordObject = null!;

    private void Awake()
    {
        pathfinder = GetComponent<PathFinder>();
        movement = GetComponent<MovementController>();
        coordinate = GetComponent<CustomCoordinate>();
        onMouseAppear.AddListener(() => { SingletonSO<AudioManager2>.I.PlaySFX(sfxMouseAppear); });
        onMouseSteal.AddListener(() => { SingletonSO<AudioManager2>.I.PlaySFX(sfxMouseSteal); });
        onMouseDie.AddListener(() => { SingletonSO<AudioManager2>.I.PlaySFX(sfxMouseDie); });
        // Completing the word runs DestroyedByWord, which can interrupt the rat at any point of
        // its walk.
        wordObject.SetCompleteCheck(DestroyedByWord);
    }

    private void Start()
    {
        // Held item stays hidden until something is actually stolen.
        foodSR.gameObject.SetActive(false);
        onMouseAppear.Invoke();
        coordinate.SetToWorld(SingletonMB<RestaurantManager>.I.door.transform);
        // This token is cancelled when the rat is destroyed, so the walk stops if the rat is shot
        // on the way.
        GoToObjective(this.GetCancellationTokenOnDestroy()).Forget();
    }

    private void OnDestroy()
    {
        onMouseDisappear?.Invoke();
    }

    private async UniTask GoToObjective(CancellationToken ct)
    {

        var chef = SingletonMB<Chef>.I.transform;

        await pathfinder.GoToWorldHoming(chef, WalkType.Normal, ct);
        
        // Stops before stealing if the rat was destroyed while walking.
        ct.ThrowIfCancellationRequested();

        // Only slot 0 of the tray is ever taken.
        if (SingletonMB<Tray>.I.RemoveDish(0, out _item))
        {
            SingletonMB<ItemJumpManager>.I.DoJumpItem(_item, SingletonMB<Tray>.I.GetReceivePosition(0), foodSR.transform.position);
            foodSR.gameObject.SetActive(true);
            foodSR.sprite = _item.sprite;
        }
        else
        {
            // The penalty is all or nothing. With a penalty of 10, sales of 15 become 5 and _money
            // is 10, while sales of 7 stay at 7 and _money stays 0.
            var penalty = SingletonSO<GameBalance>.I.mousePenalty;
            if (SingletonSO<GlobalRef>.I.totalSales.Value >= penalty)
            {
                SingletonSO<GlobalRef>.I.totalSales.Value -= penalty;
                _money = penalty;
            }

            if (_money > 0)
            {
                foodSR.gameObject.SetActive(true);
                foodSR.sprite = moneySprite;
            }
        }

        // This fires even when nothing was taken (empty tray and too few sales).
        onMouseSteal.Invoke();

        SingletonMB<RestaurantEvents>.I.RatSteal(this);

        // Not awaited; GoToObjective returns once the walk back starts, sharing the same token.
        GoToDoor(ct).Forget();
    }

    private async UniTask GoToDoor(CancellationToken ct)
    {
        await pathfinder.GoToWorld(SingletonMB<RestaurantManager>.I.door.transform, WalkType.Normal, ct);
        
        ct.ThrowIfCancellationRequested();

        // Destroying the object raises onMouseDisappear through OnDestroy.
        Destroy(gameObject);
    }

    public async UniTask DestroyedByWord(CancellationToken ct)
    {
        await SingletonMB<Chef>.I.ShotGunSequence(this.transform, async () =>
        {
            // Unity's overloaded null check is true once the rat object has been destroyed, such
            // as after leaving through the door, so a late shot does nothing.
            if (this == null)
            {
                return;
            }
            SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.PelletGunShot);
            // Unparented so the shot animation survives the rat's destruction; it is destroyed on
            // its own one second later.
            ratShotAnimator.transform.SetParent(null);
            ratShotAnimator.gameObject.SetActive(true);

            if (this != null)
            {
                onMouseDie.Invoke();
                if (_item != null)
                {
                    // Dish jumps from the rat back to the tray's receive position and is handed
                    // back to the tray.
                    SingletonMB<ItemJumpManager>.I.DoJumpItem(_item, foodSR.transform.position,
                        SingletonMB<Tray>.I.GetReceivePosition(_item));
                    SingletonMB<Tray>.I.TryProcessItem(_item);
                }

                if (_money > 0)
                    SingletonSO<GlobalRef>.I.totalSales.Value += _money;

                // Unity object truthiness: the kill is only counted when a variable is assigned.
                if (ratKilled)
                    ratKilled.Value += 1;

                Destroy(this.gameObject);
                Destroy(ratShotAnimator.gameObject, 1f);
            }
        });
    }
}
