// Stand-in for Highlight Plus (HighlightPlus): the game only imports the namespace, so it holds a placeholder alone.
namespace HighlightPlus
{
    static class HighlightPlaceholder { }
}
