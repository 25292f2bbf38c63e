// Stand-in for UnityEngine.Animator: keeps parameters and the current state, whose normalized time runs with simulated time (stateLength seconds per loop); there are no transitions.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        int stateHash;
        float normalizedTime, lastTime = -1;
        bool stopped;
        [SerializeField] float speedField = 1;

        [field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        [field: SerializeField] public float stateLength { get; set; } = 1;
        public float speed { get { Advance(); return speedField; } set { Advance(); speedField = value; } }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (var ch in name) h = (h ^ ch) * 16777619;
                return h;
            }
        }

        void Advance()
        {
            var now = Time.time;
            if (lastTime >= 0 && !stopped && enabled && gameObject.activeInHierarchy) normalizedTime += (now - lastTime) * speedField / stateLength;
            lastTime = now;
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) { Advance(); stateHash = stateNameHash; this.normalizedTime = normalizedTime; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { Advance(); return new AnimatorStateInfo { fullPathHash = stateHash, normalizedTime = normalizedTime }; }
        /// <summary>
        /// Always false here, as no transitions exist; Unity's Animator reports true while a
        /// transition is blending.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;
        public void StartPlayback() { Advance(); stopped = false; }
        public void StopPlayback() { Advance(); stopped = true; }

        T Get<T>(int id) => parameters.TryGetValue(id, out var v) ? (T)v : default;
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        /// <summary>
        /// The trigger stays true here until ResetTrigger; Unity's Animator clears it when a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => parameters[StringToHash(name)] = true;
        public void ResetTrigger(string name) => parameters[StringToHash(name)] = false;
    }
}
