/*
 * Each frame, keeps the object's bounds inside the camera's world rectangle supplied by
 * `KeepInCameraBound`. It either snaps the object or eases it there with a damped spring. An
 * optional anchor first pins the object to a stored local or world position. With `canBreakBound`,
 * an anchored object lying fully outside the camera is left outside.
 */
using UnityEngine;


public class KeepInCamera : MonoBehaviour
{
    public bool ignoreGlobalCrop = false;
    public bool checkRecursive = false;
    public bool elastic = false;
    public float stiffness = 0.05f;
    public float damping = 0.8f;
    Vector3 velocity = Vector3.zero;
    public bool isAnchoring = false;
    public bool isLocalAnchor = false;
    public Vector3 anchor;
    public bool canBreakBound = false;
    /// <summary>
    /// Bounds cached by `UpdateBounds`; they must be refreshed after any move before they are
    /// compared.
    /// </summary>
    Rect rect;

    public void SetAnchor()
    {
        SetAnchor(isLocalAnchor);
    }

    public void SetAnchor(bool isLocal)
    {
        var anchorPos = isLocal ? transform.localPosition : transform.position;
        SetAnchor(anchorPos, isLocal);
    }

    public void SetAnchor(Vector3 pos, bool isLocal)
    {
        isAnchoring = true;
        isLocalAnchor = isLocal;
        anchor = pos;
    }

    public void ReleaseAnchor()
    {
        isAnchoring = false;
    }

    void Update()
    {
        Rect cameraRect = ignoreGlobalCrop ? KeepInCameraBound.I.GetCameraWorldBound() : KeepInCameraBound.I.GetCameraWorldBoundModified();
        // The position before any anchor jump; the spring starts from here, so anchoring is eased
        // rather than instant.
        Vector3 posToRestore = transform.position;
        Vector3 targetPos = transform.position;
        if (isAnchoring)
        {
            if (isLocalAnchor)
            {
                transform.localPosition = anchor;
            }
            else
            {
                transform.position = anchor;
            }
            targetPos = transform.position;

        }

        UpdateBounds();
        // The object is clamped unless it is anchored, allowed to break bounds, and not
        // overlapping the camera at all.
        if (!isAnchoring || !canBreakBound || rect.Overlaps(cameraRect))
        {
            // Shifts the object by how far its bounds stick out on each side. For example, with
            // the camera's x range [0,10] and the bounds at [-1,1], the result is +1 on x. If the
            // bounds are wider than the camera, both terms apply and the shifts partly cancel.
            targetPos = transform.position +
                                        Vector3.Max(cameraRect.min - rect.min, Vector3.zero) -
                                        Vector3.Max(rect.max - cameraRect.max, Vector3.zero)
                                        ;
        }

        if (!elastic)
        {
            velocity = Vector3.zero;
            transform.position = targetPos;
        }
        else
        {
            // https://stackoverflow.com/a/64305189/2001506
            Vector3 displacementVector = targetPos - posToRestore;
            // Spring step applied once per Update call. With stiffness 0.05, damping 0.8 and a gap
            // of 1, velocity becomes 0.05. On the next frame the gap is 0.95, so velocity is 0.04
            // + 0.0475 = 0.0875.
            Vector3 force = stiffness * displacementVector;
            velocity = velocity * damping + force;
            transform.position = posToRestore + velocity;
        }
    }

    void OnDrawGizmosSelected()
    {
        UpdateBounds();

        var prevColor = Gizmos.color;
        Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
        Gizmos.DrawWireCube(rect.center, rect.size);
        Gizmos.color = prevColor;
    }

    void UpdateBounds()
    {
        // `checkRecursive` is passed to `ComponentUtil.GetRect`, which computes the bounds.
        rect = ComponentUtil.GetRect(transform, checkRecursive);

    }

    public void DebugBounds()
    {
        UpdateBounds();
        Debug.Log(rect.min);
        Debug.Log(rect.max);
    }
}
