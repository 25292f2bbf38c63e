// Stand-in for UnityEngine.Camera: an orthographic view centred on its transform that maps world and screen points within its viewport rect (nothing is drawn).
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        [field: SerializeField] public float orthographicSize { get; set; } = 5;
        [field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
        [field: SerializeField] public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        Rect PixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        float PixelsPerUnit => PixelRect.height / (2 * orthographicSize);

        /// <summary>
        /// Ignores the transform's rotation, which Unity applies; at size 5 on a 1080-pixel-high
        /// screen, one unit is 108 pixels.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            var centre = PixelRect.center;
            return new Vector3((p.x - c.x) * PixelsPerUnit + centre.x, (p.y - c.y) * PixelsPerUnit + centre.y, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            var centre = PixelRect.center;
            return new Vector3((s.x - centre.x) / PixelsPerUnit + c.x, (s.y - centre.y) / PixelsPerUnit + c.y, c.z + s.z);
        }
    }
}
