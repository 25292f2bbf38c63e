/*
 * Forwards each 2D trigger entry to `OnIntroCollider`, passing the entering rigidbody's
 * GameObject.
 */
using UnityEngine;

public class IntroCollider : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collision)
    {
        RestaurantEvents.I.OnIntroCollider.Invoke(collision.attachedRigidbody.gameObject);
    }
}
