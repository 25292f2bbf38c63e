/*
 * Flies a sprite or animated item from one world position to another along a single-bounce arc,
 * using pooled SimpleTrayItemUI instances created lazily from one prefab. Every request takes an
 * item from the pool, places it at the source and runs a jump tween. The tween's completion
 * callback releases the item back to the pool and then calls the caller's callback. The async
 * overloads wrap that callback in a UniTaskCompletionSource so callers can await the landing.
 */
using System.Threading;
using Core.Dish;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.Serialization;

public class ItemJumpManager : SingletonSceneMB<ItemJumpManager>
{
    [SerializeField] private float jumpPower = 0.75f;
    [SerializeField] private float duration = 0.3f;
    [FormerlySerializedAs("itemUIPrefab")] [SerializeField]
    private SimpleTrayItemUI simpleItemUIPrefab;
    [SerializeField] private Ease easeType;
    /// <summary>
    /// Created in SingletonStarted, so a jump requested before the singleton has started finds this
    /// field null.
    /// </summary>
    private ObjectPool<SimpleTrayItemUI> _pool;

    protected override void SingletonStarted()
    {
        // Once the pool already holds 20 items, further released items are destroyed instead of
        // kept; collectionCheck is off, so a second release of the same item is not detected.
        _pool = new ObjectPool<SimpleTrayItemUI>(
            createFunc: () => Instantiate(simpleItemUIPrefab),
            actionOnGet: itemUI => { itemUI.gameObject.SetActive(true); itemUI.transform.DOKill(); itemUI.transform.localRotation = Quaternion.identity; },
            actionOnRelease: itemUI => itemUI.gameObject.SetActive(false),
            actionOnDestroy: itemUI => Destroy(itemUI.gameObject),
            collectionCheck: false,
            defaultCapacity: 10,
            maxSize: 20
        );
    }

    public UniTask DoJumpItemAsync(FinalNode item, Vector3 sourcePosition, Vector3 receivePosition, CancellationToken ct = default)
    {
        return DoJumpItemAsync(item.sprite, sourcePosition, receivePosition, ct);
    }

    public UniTask DoJumpItemAsync(Sprite sprite, Vector3 sourcePosition, Vector3 receivePosition, CancellationToken ct = default)
    {
        return DoJumpItemAsync(sprite, sourcePosition, receivePosition, false, ct);
    }

    public UniTask DoJumpItemAsync(Sprite sprite, Vector3 sourcePosition, Vector3 receivePosition, bool rotated = true, CancellationToken ct = default)
    {
        var utcs = new UniTaskCompletionSource();
        DoJumpItemRotate(sprite, sourcePosition, receivePosition, () => utcs.TrySetResult(), rotated);
        // The token only cancels the returned task; the tween, the sound and the pool release
        // still run to the end.
        return utcs.Task.AttachExternalCancellation(ct);
    }
    
    public void DoJumpItem(FinalNode item, Vector3 sourcePosition, Vector3 receivePosition, System.Action onComplete = null) 
    {
        DoJumpItem(item.sprite, sourcePosition, receivePosition, onComplete);
    }

    public void DoJumpItem(Sprite sprite, Vector3 sourcePosition, Vector3 receivePosition, System.Action onComplete = null)
    {
        DoJumpItemRotate(sprite, sourcePosition, receivePosition, onComplete, false);
    }

    public void DoJumpItemRotate(Sprite sprite, Vector3 sourcePosition, Vector3 receivePosition, System.Action onComplete = null, bool rotated = true)
    {
        var itemUI = _pool.Get();
        itemUI.Setup(sprite);
        itemUI.transform.position = sourcePosition;
        
        SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.FoodJump);
        // Jump time grows with distance raised to the power 0.2: with duration 0.3 and a distance
        // of 31 units, 0.3 × 32^0.2 = 0.6 s, while a zero distance keeps 0.3 s.
        var distance = Vector3.Distance(itemUI.transform.position, receivePosition);
        // SetLink kills the tween when the item's GameObject is destroyed, and a killed tween does
        // not run this completion callback.
        itemUI.transform.DOJump(receivePosition, jumpPower, 1, duration * Mathf.Pow(1+distance, 0.2f)).SetLink(itemUI.gameObject).OnComplete(() =>
        {
            _pool.Release(itemUI);
            onComplete?.Invoke();
        });
        // Spin lasts a fixed 1 s, independent of the jump duration, so it may still be running
        // when the item is released; the pool stops it and resets the rotation when it hands the
        // item out again.
        if(rotated) itemUI.transform.DOLocalRotate(new Vector3(0, 360, 0), 1, RotateMode.FastBeyond360).SetLink(itemUI.gameObject);
    }

    public void DoJumpAnimated(RuntimeAnimatorController controller, Vector3 sourcePosition, Vector3 receivePosition, System.Action onComplete = null)
    {
        var itemUI = _pool.Get();
        itemUI.Setup(controller);
        itemUI.transform.position = sourcePosition;
        // Unlike the sprite path, this jump keeps the fixed duration whatever the distance, and
        // plays no sound or spin.
        itemUI.transform.DOJump(receivePosition, jumpPower, 1, duration).SetLink(itemUI.gameObject).OnComplete(() =>
        {
            _pool.Release(itemUI);
            onComplete?.Invoke();
        });
    }
    
}
