/*
 * Each frame clears rotation: world rotation when fix is set, otherwise local rotation so it
 * matches its parent.
 */
using UnityEngine;

public class FixRotation : MonoBehaviour
{
    public bool fix = false;

    void Update()
    {
        if (fix)
        {
            transform.rotation = Quaternion.identity;
        }
        else
        {
            transform.localRotation = Quaternion.identity;

        }
    }
}
