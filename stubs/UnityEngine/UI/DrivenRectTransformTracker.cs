// Stand-in for UnityEngine.DrivenRectTransformTracker: it only locks driven values in the editor's inspector, so in a player (and here) Add and Clear change nothing.
namespace UnityEngine
{
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
        public void Clear() { }
    }
}
