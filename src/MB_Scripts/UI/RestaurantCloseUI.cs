/*
 * Plays a closing animation when a RestaurantClosedEvent arrives on the event bus. It activates
 * the sprite object, shrinks the transform and turns it edge-on, switches the sprite to its last
 * state, then turns it back, fades it out and moves it up. The binding is registered in Awake and
 * removed in OnDestroy.
 */
using DG.Tweening;
using RS.Util;
using UnityEngine;
using UnityEngine.UI;

namespace MB_Scripts.UI
{
        public class RestaurantCloseUI : MonoBehaviour
        {
                [SerializeField] float duration;
                [SerializeField] Ease easeType;
                [SerializeField] SpriteState spriteState;
                [SerializeField] Image image;
                
                private EventBinding<RestaurantClosedEvent> _restaurantClosedBinding;

                private void Awake()
                {
                        // Overwrites the serialized references with components found on this same
                        // object.
                        spriteState = GetComponent<SpriteState>();
                        image = GetComponent<Image>();
                        _restaurantClosedBinding = new EventBinding<RestaurantClosedEvent>(CloseRestaurant);
                        EventBus<RestaurantClosedEvent>.Register(_restaurantClosedBinding);
                }

                private void OnDestroy()
                {
                        EventBus<RestaurantClosedEvent>.Deregister(_restaurantClosedBinding);
                }

                void CloseRestaurant()
                {
                        spriteState.gameObject.SetActive(true);
                        // Joined tweens start together and appended ones start after everything
                        // before them. The sequence is linked to this object, so it dies with it.
                        Sequence rotation = DOTween.Sequence().SetLink(gameObject);
                        rotation.Join(
                        transform.DOScale(new Vector3(0.75f, 0.75f, 0.75f),duration/4)
                        .SetEase(Ease.OutBounce)
                        );
                        // This ease applies to the whole sequence timeline, on top of each tween's
                        // own ease.
                        rotation.SetEase(easeType);
                        rotation.Join(
                        transform.DOLocalRotate(new Vector3(0, 90, 0), duration/2)
                        .OnComplete(()=> {
                                // The sprite swap happens while the image is edge-on, so it is not
                                // seen.
                                spriteState.SetLast();
                        })
                        .SetDelay(duration)
                        );
                        rotation.Append(transform.DOLocalRotate(new Vector3(0, 0, 0), duration/2));
                        
                        rotation.Append(
                        image.DOFade(0, duration)
                        .SetDelay(duration)
                        );
                        // Joined with the fade, so the upward move starts at the fade's place in
                        // the sequence.
                        rotation.Join(
                        transform.DOLocalMoveY(200,duration)
                        );
                        
                }
        }
}
