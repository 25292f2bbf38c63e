// The host's scenes: one builder per scene name, registered with the stand-in SceneManager.
namespace Host
{
    public static class Scenes
    {
        public static void Register() { }
        public static void LoadFirst() { }
    }
}
