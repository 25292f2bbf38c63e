/*
 * Turns the brain's camera-activated event into paired blend-start and blend-finish events. Each
 * activation fires OnBlendStarted and records the camera pair. Check runs on that activation and
 * on every Update. It fires OnBlendFinished for each pair whose outgoing camera is null or no
 * longer live in a blend, and drops that pair.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(CinemachineBrain))]
public class CinemachineBrainEvent : MonoBehaviour
{
    public UnityEvent<ICinemachineCamera, ICinemachineCamera> OnBlendStarted  = new();
    public UnityEvent<ICinemachineCamera, ICinemachineCamera> OnBlendFinished = new();
    /// <summary>
    /// Fetched in Awake so it is set before OnEnable subscribes; RequireComponent ensures it
    /// exists.
    /// </summary>
    CinemachineBrain cinemachineBrain;

    List<(ICinemachineCamera, ICinemachineCamera)> trackedBlends = new();

    void Awake()
    {
        cinemachineBrain = GetComponent<CinemachineBrain>();
    }

    void OnEnable()
    {
        cinemachineBrain.m_CameraActivatedEvent.AddListener(OnCameraActivatedEvent);
    }

    void OnDisable()
    {
        cinemachineBrain.m_CameraActivatedEvent.RemoveListener(OnCameraActivatedEvent);
    }

    void OnCameraActivatedEvent(ICinemachineCamera incomingCam, ICinemachineCamera outgoingCam)
    {
        OnBlendStarted.Invoke(incomingCam, outgoingCam);
        trackedBlends.Add((incomingCam, outgoingCam));
        // Checking at once means an activation with no outgoing camera reports finished in the
        // same call as started.
        Check();
    }

    void Update()
    {
        Check();
    }

    void Check()
    {
        trackedBlends.RemoveAll(blend =>
        {
            if (blend.Item2 == null || !cinemachineBrain.IsLiveInBlend(blend.Item2))
            {
                OnBlendFinished.Invoke(blend.Item1, blend.Item2);
                return true;
            }
            return false;
        });
    }
}
