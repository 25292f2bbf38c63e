/*
 * On start, replays the animator's current layer-0 state from a random normalized time.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimationRandomOffset : MonoBehaviour
{
    void Start()
    {
        var animator = GetComponent<Animator>();
        animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, Random.value);
    }
}
