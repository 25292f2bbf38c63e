// Stand-in for the UnityEditor namespace, which a player build doesn't have: only what `using` lines outside #if UNITY_EDITOR need.
namespace UnityEditor
{
    static class EditorPlaceholder { }
}
