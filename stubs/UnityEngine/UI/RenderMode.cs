// Stand-in for UnityEngine.RenderMode: how a Canvas is placed.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
}
