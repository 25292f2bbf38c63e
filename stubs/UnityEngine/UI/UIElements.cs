// Stand-in for UnityEngine.UIElements: the game only imports the namespace, so it holds a placeholder alone.
namespace UnityEngine.UIElements
{
    static class UIElementsPlaceholder { }
}
