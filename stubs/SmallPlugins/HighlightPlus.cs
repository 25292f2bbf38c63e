// Stand-in for Highlight Plus (HighlightPlus): the game only imports the namespace, so it holds just the effect component's name.
namespace HighlightPlus
{
    public class HighlightEffect : UnityEngine.MonoBehaviour { }
}
