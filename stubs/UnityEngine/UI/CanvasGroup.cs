// Stand-in for UnityEngine.CanvasGroup: the alpha of a UI subtree.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [field: SerializeField] public float alpha { get; set; } = 1;
    }
}
