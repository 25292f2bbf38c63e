// Stand-in for UnityEngine.Canvas: the root of a UI tree (nothing is drawn; ForceUpdateCanvases runs pending layout and meshes).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [field: SerializeField] public RenderMode renderMode { get; set; }
        [field: SerializeField] public Camera worldCamera { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
        public static void ForceUpdateCanvases() => UI.CanvasUpdateRegistry.PerformUpdate();
    }
}
