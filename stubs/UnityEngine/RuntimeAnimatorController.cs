// Stand-in for UnityEngine.RuntimeAnimatorController: a placeholder animation controller asset.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }
}
