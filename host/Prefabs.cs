// The host's prefabs: inactive templates built in code and registered with Resources by path.
namespace Host
{
    public static class Prefabs
    {
        public static void Build() { }
    }
}
