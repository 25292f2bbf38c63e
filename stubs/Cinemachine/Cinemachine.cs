// Stand-in for Cinemachine 2: the brain follows the enabled virtual camera of highest priority, blending over simulated time.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }
    }

    [System.Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    [System.Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style { Cut, EaseInOut, Linear }
        public Style m_Style;
        public float m_Time;
        public CinemachineBlendDefinition(Style style, float time) { m_Style = style; m_Time = time; }
        public float BlendTime => m_Style == Style.Cut ? 0 : m_Time;
    }

    // Among enabled cameras the highest Priority is live; ties go to the one enabled last.
    public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        public int m_Priority = 10;
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 5 };
        static int activations;
        internal int activationOrder;

        public string Name => name;
        public int Priority { get => m_Priority; set => m_Priority = value; }

        void OnEnable() => activationOrder = ++activations;
    }

    // Each LateUpdate (or ManualUpdate) picks the live camera, raises m_CameraActivatedEvent on a change and blends from the old one for m_DefaultBlend's time.
    public class CinemachineBrain : MonoBehaviour
    {
        [System.Serializable] public class VcamActivatedEvent : UnityEvent<ICinemachineCamera, ICinemachineCamera> { }

        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);
        public VcamActivatedEvent m_CameraActivatedEvent = new VcamActivatedEvent();

        ICinemachineCamera active, blendFrom;
        float blendDuration, blendElapsed, lastTime;
        Vector3 blendStart;

        public ICinemachineCamera ActiveVirtualCamera => active as Object ? active : null;
        public bool IsBlending => blendFrom != null;
        public bool IsLiveInBlend(ICinemachineCamera vcam) => vcam != null && IsBlending && vcam == blendFrom;

        void LateUpdate() => ManualUpdate();

        public void ManualUpdate()
        {
            if (IsBlending && (blendElapsed += Time.time - lastTime) >= blendDuration) blendFrom = null;
            lastTime = Time.time;
            var live = FindObjectsOfType<CinemachineVirtualCamera>().OrderByDescending(c => c.Priority).ThenByDescending(c => c.activationOrder).FirstOrDefault();
            if (live != null && !ReferenceEquals(live, active))
            {
                var outgoing = ActiveVirtualCamera;
                active = live;
                blendStart = transform.position;
                blendDuration = m_DefaultBlend.BlendTime;
                blendElapsed = 0;
                blendFrom = outgoing != null && blendDuration > 0 ? outgoing : null;
                m_CameraActivatedEvent.Invoke(live, outgoing);
            }
            if (live == null) return;
            var target = live.transform.position;
            // Only the position follows the live camera here, and during a blend it moves at an
            // even rate whatever the style; Cinemachine also drives the camera's rotation and
            // lens, and it shapes the blend by m_DefaultBlend's style.
            transform.position = IsBlending ? Vector3.Lerp(blendStart, target, blendElapsed / blendDuration) : target;
        }
    }
}
