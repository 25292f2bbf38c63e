// Stand-in for UnityEngine.InputSystem.LowLevel: the game only imports the namespace.
namespace UnityEngine.InputSystem.LowLevel
{
    static class LowLevelPlaceholder { }
}
