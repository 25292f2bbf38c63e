// Stand-in for UnityEngine.RectTransformUtility: screen/world/local point conversions (overlay canvases use screen pixels as world units).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            var z = rect.position.z;
            // Always returns true, unlike Unity, which returns false when the screen ray misses
            // the rect's plane; with a camera, depth is taken along z, not by ray-plane
            // intersection.
            worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, z - cam.transform.position.z));
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world);
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static Bounds CalculateRelativeRectTransformBounds(Transform trans)
        {
            var corners = new Vector3[4];
            Bounds? b = null;
            foreach (var rt in trans.GetComponentsInChildren<RectTransform>())
            {
                rt.GetWorldCorners(corners);
                foreach (var c in corners)
                {
                    var p = trans.InverseTransformPoint(c);
                    if (b is Bounds bb) { bb.Encapsulate(p); b = bb; } else b = new Bounds(p, Vector3.zero);
                }
            }
            return b ?? new Bounds(Vector3.zero, Vector3.zero);
        }
    }
}
