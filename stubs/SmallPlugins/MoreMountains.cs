// Stand-in for MoreMountains.Tools: the game only imports the namespace, so it holds just one component's name.
namespace MoreMountains.Tools
{
    public class MMProgressBar : UnityEngine.MonoBehaviour { }
}
