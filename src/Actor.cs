/*
 * Fronts a character by passing routed travel to PathFinder, direct moves, facing and stopping to
 * MovementController, and instant placement to CustomCoordinate, whose z value serves as height
 * above the ground. It also manages objects held in the hand or worn on the head, and drives lean,
 * shake and gun tweens through DOTween. Routed GoTo methods first unseat the actor by lowering z
 * to 0, then walk the path; for a PointOfInterest they then turn to its stop direction and sit at
 * its seat height. SetTo methods stop any movement and snap the actor in place. The gun stays
 * hidden until the first aim, which shows it and fires onShowGun; hiding swings it down before
 * deactivating it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using FMODUnity;

/// <summary>
/// These attributes guarantee that the three GetComponent calls in Awake find a component.
/// </summary>
[RequireComponent(typeof(PathFinder))]
[RequireComponent(typeof(MovementController))]
[RequireComponent(typeof(CustomCoordinate))]
public class Actor : MonoBehaviour
{
    private PathFinder pathfinder;

    private MovementController movement;

    private CustomCoordinate coordinate;

    public SpriteRenderer spriteRenderer;

    public Transform gun;

    public Transform facing;

    public Transform leaning;

    public Transform bobbing;

    public Transform headPosition;

    public Transform handPosition;

    public Transform headWearParent;

    public Transform handGrabParent;

    public float height;

    public EventReference sfxGunCocking;

    /// <summary>
    /// AimGun invokes this only when the gun goes from hidden to shown, and Awake adds the cocking
    /// sound as a listener.
    /// </summary>
    public UnityEvent onShowGun = new();

    public UnityEvent onHideGun = new();

    /// <summary>
    /// Static, so every actor shares it; the gun tweens are speed based, so this is degrees per
    /// second and a 90 degree swing takes 0.25 s.
    /// </summary>
    public static float gunRotationSpeed = 360f;

    /// <summary>
    /// Lean and Shake share this tween; each kills the previous one with completion, so the
    /// rotation jumps to its end value before the next starts.
    /// </summary>
    private Tween leanTween;

    [HideInInspector]
    public CustomerGroup customerGroup;

    public float walkSpeed
    {
        get => movement.speed;
        set => movement.speed = value;
    }

    public bool forceMove
    {
        get => movement.forceMove;
        set => movement.forceMove = value;
    }

    /// <summary>
    /// The null-conditional read returns false before Awake has assigned movement.
    /// </summary>
    public bool isWalking => movement?.isWalking ?? false;

    private void Awake()
    {
        pathfinder = GetComponent<PathFinder>();
        movement = GetComponent<MovementController>();
        coordinate = GetComponent<CustomCoordinate>();

        onShowGun.AddListener(() =>
        {
            SingletonSO<AudioManager2>.I.PlaySFX(sfxGunCocking);
        });
    }

    private void Start()
    {
        // The gun starts hidden so that the first AimGun call takes the show path and plays the
        // cocking sound.
        if (gun)
            gun.gameObject.SetActive(false);
    }

    public void Setup(float walkSpeed)
    {
        movement.speed = walkSpeed;
    }

    public void SetSprite(Sprite sprite)
    {
        spriteRenderer.sprite = sprite;
    }

    public void HandHold(Sprite sprite)
        => HandHold(sprite, 0, 0);

    /// <summary>
    /// Earlier held items are cleared first, so only one item is held at a time; the offset is set
    /// after reparenting, so it is relative to handGrabParent.
    /// </summary>
    public void HandHold(Sprite sprite, float offsetX, float offsetY)
    {
        HandHide();
        var spriteRenderer = new GameObject().AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        spriteRenderer.transform.parent = handGrabParent;
        spriteRenderer.transform.localPosition = new Vector2(offsetX, offsetY);
        spriteRenderer.transform.localRotation = Quaternion.identity;
    }

    public void HandHold(GameObject prefab)
        => HandHold(prefab, 0, 0);

    public void HandHold(GameObject prefab, float offsetX, float offsetY)
    {
        HandHide();
        var obj = Instantiate(prefab, handGrabParent);
        obj.transform.localPosition = new Vector2(offsetX, offsetY);
        obj.transform.localRotation = Quaternion.identity;
    }

    public void HandHide()
    {
        // Destroy is deferred to the end of the frame, so destroyed children stay in the
        // hierarchy, alongside any new item, until then.
        foreach (Transform child in handGrabParent)
            Destroy(child.gameObject);
    }

    public void HeadWear(Sprite sprite)
        => HeadWear(sprite, 0, 0);

    public void HeadWear(Sprite sprite, float offsetX, float offsetY)
    {
        HeadHide();
        var spriteRenderer = new GameObject().AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        spriteRenderer.transform.parent = headWearParent;
        spriteRenderer.transform.localPosition = new Vector2(offsetX, offsetY);
        spriteRenderer.transform.localRotation = Quaternion.identity;
    }

    public void HeadWear(GameObject prefab)
        => HeadWear(prefab, 0, 0);

    public void HeadWear(GameObject prefab, float offsetX, float offsetY)
    {
        HeadHide();
        var obj = Instantiate(prefab, headWearParent);
        obj.transform.localPosition = new Vector2(offsetX, offsetY);
        obj.transform.localRotation = Quaternion.identity;
    }

    public void HeadHide()
    {
        foreach (Transform child in headWearParent)
            Destroy(child.gameObject);
    }

    /// <summary>
    /// Movement stops first so an ongoing walk cannot move the actor off the snapped spot; the turn
    /// is not animated, so the facing changes at once.
    /// </summary>
    public void SetToPOI(PointOfInterest poi)
    {
        movement.Stop();
        if (poi.stopDirection == PointOfInterest.StopDirection.Left)
            SetFaceLeft(false).Forget();
        else if (poi.stopDirection == PointOfInterest.StopDirection.Right)
            SetFaceRight(false).Forget();

        // For a seat, z is replaced by seatHeight; for example, seatHeight 0.5 places the actor at
        // z = 0.5 at the POI's ground position.
        var position = CustomCoordinate.WorldToGameCoordinate(poi.transform.position);
        if (poi.isSeat)
            position.z = poi.seatHeight;
        coordinate.SetTo(position);
    }

    public void SetToWorld(Transform target)
    {
        movement.Stop();
        // A target that carries a PointOfInterest goes through SetToPOI so that its facing and
        // seat height are applied.
        var poi = target.GetComponent<PointOfInterest>();
        if (poi != null)
        {
            SetToPOI(poi);
            return;
        }
        coordinate.SetToWorld(target);
    }

    public void SetToWorld(Vector3 target)
    {
        movement.Stop();
        coordinate.SetToWorld(target);
    }

    public void SetTo(CustomCoordinate target)
    {
        movement.Stop();
        coordinate.SetTo(target);
    }

    public void SetTo(Vector3 target)
    {
        movement.Stop();
        coordinate.SetTo(target);
    }

    /// <summary>
    /// Keeps the current x and y and changes only z through a direct move, so the actor rises or
    /// sinks in place.
    /// </summary>
    public async UniTask Seat(float height, System.Threading.CancellationToken ct = default)
    {
        var position = coordinate.position;
        position.z = height;
        await movement.GoTo(position, ct: ct);
    }

    public async UniTask Unseat(System.Threading.CancellationToken ct = default)
    {
        var position = coordinate.position;
        position.z = 0;
        await movement.GoTo(position, ct: ct);
    }

    /// <summary>
    /// The order matters: stand up, walk the path, turn, then sit. The turn is animated and gets no
    /// cancellation token.
    /// </summary>
    public async UniTask GoToPOI(PointOfInterest poi, WalkType walkType = WalkType.Normal, System.Threading.CancellationToken ct = default)
    {
        await Unseat(ct);
        await pathfinder.GoToWorld(poi.transform, walkType, ct: ct);
        if (poi.stopDirection == PointOfInterest.StopDirection.Left)
            await SetFaceLeft();
        else if (poi.stopDirection == PointOfInterest.StopDirection.Right)
            await SetFaceRight();
        if (poi.isSeat)
            await Seat(poi.seatHeight, ct: ct);
    }

    public async UniTask GoToWorld(Transform target, WalkType walkType = WalkType.Normal, System.Threading.CancellationToken ct = default)
    {
        var poi = target.GetComponent<PointOfInterest>();
        if (poi != null)
            await GoToPOI(poi, walkType, ct: ct);
        else
        {
            await Unseat(ct);
            await pathfinder.GoToWorld(target, walkType, ct: ct);
        }
    }

    public async UniTask GoToWorld(Vector3 target, WalkType walkType = WalkType.Normal, System.Threading.CancellationToken ct = default)
    {
        await Unseat(ct);
        await pathfinder.GoToWorld(target, walkType, ct: ct);
    }

    public async UniTask GoTo(CustomCoordinate target, WalkType walkType = WalkType.Normal, System.Threading.CancellationToken ct = default)
    {
        await Unseat(ct);
        await pathfinder.GoTo(target, walkType, ct: ct);
    }

    public async UniTask GoTo(Vector3 target, WalkType walkType = WalkType.Normal, System.Threading.CancellationToken ct = default)
    {
        await Unseat(ct);
        await pathfinder.GoTo(target, walkType, ct: ct);
    }

    /// <summary>
    /// The Direct variants skip both the pathfinder and Unseat and move straight through
    /// MovementController, so z is not reset first.
    /// </summary>
    public async UniTask GoToWorldDirect(Transform target, WalkType walkType = WalkType.Normal, System.Threading.CancellationToken ct = default)
        => await movement.GoToWorld(target, walkType, ct: ct);

    public async UniTask GoToWorldDirect(Vector3 target, WalkType walkType = WalkType.Normal, System.Threading.CancellationToken ct = default)
        => await movement.GoToWorld(target, walkType, ct: ct);

    public async UniTask GoToDirect(CustomCoordinate target, WalkType walkType = WalkType.Normal, System.Threading.CancellationToken ct = default)
        => await movement.GoTo(target, walkType, ct: ct);

    public async UniTask GoToDirect(Vector3 target, WalkType walkType = WalkType.Normal, System.Threading.CancellationToken ct = default)
        => await movement.GoTo(target, walkType, ct: ct);

    public void StopMoving() => movement.Stop();

    public async UniTask SetFaceLeft(bool animated = true)
        => await movement.SetFaceLeft(animated);

    public async UniTask SetFaceRight(bool animated = true)
        => await movement.SetFaceRight(animated);

    public async UniTask SetFacing(float deltaX, bool animated = true)
        => await movement.SetFacing(deltaX, animated);

    public async UniTask SetFacing(bool left, bool animated = true)
        => await movement.SetFacing(left, animated);

    /// <summary>
    /// The amount is scaled by -90 degrees about z, so 1 leans 90 degrees clockwise and 0 returns
    /// upright; SetLink ends the tween if the leaning object is destroyed.
    /// </summary>
    public async UniTask Lean(float amount = 0, float duration = 0.2f)
    {
        leanTween?.Kill(true);
        leanTween = leaning.DOLocalRotate(Vector3.forward * amount * -90, duration)
                            .SetEase(Ease.Linear)
                            .SetLink(leaning.gameObject);
        await leanTween;
    }

    /// <summary>
    /// Flash ease with an overshoot of count*2 flashes between the start angle and the offset; an
    /// even flash count ends back at the start. For example, count 3 and amount 0.1 flash toward -9
    /// degrees six times over 0.6 s.
    /// </summary>
    public async UniTask Shake(int count = 1, float amount = 0.1f, float duration = 0.2f)
    {
        leanTween?.Kill(true);
        var initial = leaning.localEulerAngles;
        leanTween = leaning.DOLocalRotate(initial + (Vector3.forward * amount * -90), duration * count)
                            .From(initial)
                            .SetEase(Ease.Flash, overshoot: count * 2)
                            .SetLink(leaning.gameObject);
        await leanTween;
    }

    /// <summary>
    /// onHideGun fires before the swing down to -90 degrees, and the gun is deactivated only once
    /// that swing finishes; an already hidden gun does nothing.
    /// </summary>
    public async UniTask HideGun()
    {
        if (gun == null)
            return;
        if (gun.gameObject.activeSelf)
        {
            onHideGun.Invoke();
            await gun.DOLocalRotate(new Vector3(0, 0, -90), gunRotationSpeed)
                .SetSpeedBased()
                .SetLink(gun.gameObject);
            gun.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The target's height becomes a vertical offset, and the Transform overload adds it to the
    /// target's headPosition.
    /// </summary>
    public async UniTask AimGun(Actor actor)
    {
        await AimGun(actor.transform, new Vector3(0, actor.height, 0));
    }

    public async UniTask AimGun(Transform target, Vector3 offset = default)
    {
        if (target == null)
            return;
        var actor = target.GetComponent<Actor>();
        if (actor != null)
        {
            await AimGun(actor.headPosition.transform.position, offset);
            return;
        }
        await AimGun(target.position, offset);
    }

    public async UniTask AimGun(Vector3 position, Vector3 offset = default)
    {
        if (gun == null)
            return;
        // The angle is mirrored for targets on the left. For example, dir (-1, 1) gives atan2 135
        // degrees, which becomes 45.
        var dir = (position + offset) - gun.position;
        var left = dir.x < 0;
        var rotation = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        if (left)
            rotation = 180 - rotation;
        if (!gun.gameObject.activeSelf)
        {
            onShowGun.Invoke();
            // A newly shown gun starts pointing down at -90 degrees, the pose HideGun leaves it
            // in, so it swings up into aim.
            gun.localEulerAngles = new Vector3(0, 0, -90);
            gun.gameObject.SetActive(true);
        }
        // The turn and the gun rotation run at the same time, and the call completes when both
        // have finished.
        await UniTask.WhenAll(
            SetFacing(left),
            gun.DOLocalRotate(new Vector3(0, 0, rotation), gunRotationSpeed)
            .SetSpeedBased()
            .SetLink(gun.gameObject)
            .ToUniTask());
    }
}
