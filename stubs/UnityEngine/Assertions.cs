// Stand-in for UnityEngine.Assertions: the game only imports the namespace, so it holds the Assert class alone.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
