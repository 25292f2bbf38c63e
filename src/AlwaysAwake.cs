/*
 * Unity component base whose Awake runs the overridable TryAwake at most once, guarded by
 * didAwake, and which can spawn active or inactive copies of itself.
 */
using UnityEngine;

public partial interface IAlwaysAwake
{
    public bool didAwake { get; }
}

public class AlwaysAwake : MonoBehaviour, IAlwaysAwake
{
    public bool didAwake { get; private set; }

    public void Awake()
    {
        if (didAwake) return;

        didAwake = true;
        TryAwake();
    }

    public virtual void TryAwake() { }
                                     
    public void Clone()
    {
        Instantiate(this);
    }
    
    public void CloneInactive()
    {
        Instantiate(this).gameObject.SetActive(false);
    }
}
