/*
 * Slides two door halves open when the first 2D collider enters the trigger and closed when the
 * last one leaves, counting colliders in _others.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class EnvironmentDoorState : MonoBehaviour
{
    List<Collider2D> _others = new List<Collider2D>();
    [SerializeField]
    Transform leftDoor;
    [SerializeField]
    Transform rightDoor;

    private void OnTriggerEnter2D(Collider2D other)
    {
        _others.Add(other);
        if (_others.Count == 1)
            OpenDoor();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        _others.Remove(other);
        if (_others.Count == 0)
            CloseDoor();
    }

    void OpenDoor()
    {
        float duration = 0.25f;

        // Doors move along local x over 0.25 seconds: left to -1 and right to 2. CloseDoor returns
        // them to 0 and 1.
        leftDoor.DOLocalMoveX(-1f, duration);
        rightDoor.DOLocalMoveX(2f, duration);
    }

    void CloseDoor()
    {
        float duration = 0.25f;
        
        leftDoor.DOLocalMoveX(0f, duration);
        rightDoor.DOLocalMoveX(1f, duration);
    }
}
