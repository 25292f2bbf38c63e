/*
 * Invokes OnAnimationEnd once, on the first frame the animator's layer-0 state reaches normalized
 * time 1.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Animator))]
public class AnimatorEvent : MonoBehaviour
{
    public UnityEvent OnAnimationEnd = new ();

    private Animator _animator;
    /// <summary>
    /// Fetched on first use and then cached.
    /// </summary>
    public Animator animator
        => _animator = _animator != null ? _animator : GetComponent<Animator>();
    
    /// <summary>
    /// Never reset, so later loops or state changes do not fire again.
    /// </summary>
    private bool hasFired;


    void Update()
    {
        if (hasFired) return;

        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {

            hasFired = true;
            OnAnimationEnd.Invoke();

        }
    }
}
