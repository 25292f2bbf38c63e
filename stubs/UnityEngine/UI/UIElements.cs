// Stand-in for UnityEngine.UIElements: the game only imports the namespace, so it holds the base element type alone.
namespace UnityEngine.UIElements
{
    public class VisualElement { }
}
