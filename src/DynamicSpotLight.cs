/*
 * Each frame, sets the Animator's "Motion" float from elapsed time over shift duration, and lets
 * callers jump to the start or end.
 */
using UnityEngine;

public class DynamicSpotLight : MonoBehaviour
{
    [SerializeField]
    private UnityAtoms.BaseAtoms.FloatVariable shiftDuration;

    [SerializeField]
    private UnityAtoms.BaseAtoms.FloatVariable timeElapsed;

    private static readonly int Motion1 = Animator.StringToHash("Motion");
    
    private Animator _animator;

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (_animator)
        {
            // A zero or negative duration gives 0. For example, 3 of 6 gives 0.5, and 9 of 6
            // clamps to 1.
            var shiftProgress = Mathf.Clamp(shiftDuration.Value > 0 ? timeElapsed.Value / shiftDuration.Value : 0,0f,1f);
            _animator.SetFloat(Motion1,shiftProgress);
        }
    }

    public void SetToStart()
    {
        timeElapsed.Value = 0f;
    }

    public void SetToEnd()
    {
        // The next Update then computes 1 if the duration is positive.
        timeElapsed.Value = shiftDuration.Value;
    }
}
