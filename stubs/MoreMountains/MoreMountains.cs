// Stand-in for MoreMountains.Tools: the game only imports the namespace, so it holds a placeholder alone (a namespace reaches another assembly only through a type).
namespace MoreMountains.Tools
{
    static class ToolsPlaceholder { }
}
