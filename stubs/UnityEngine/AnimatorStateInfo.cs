// Stand-in for UnityEngine.AnimatorStateInfo: the state an Animator is in and how far it has played.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }
}
