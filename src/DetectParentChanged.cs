/*
 * Logs each parent change of this transform; ExecuteAlways makes this run in edit mode too.
 */
using UnityEngine;

[ExecuteAlways]
public class DetectParentChanged : MonoBehaviour
{
    private void OnTransformParentChanged()
    {
        Debug.Log("Changed!");
    }
}
