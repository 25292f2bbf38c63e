/*
 * Plays the FMOD event through `AudioManager2` on `Start`, and again on each `Play` call.
 */
using FMODUnity;
using UnityEngine;

public class PlaySFX : MonoBehaviour
{
    public EventReference audioEvent;

    void Start()
    {
        Play();
    }

    public void Play()
    {
        SingletonSO<AudioManager2>.I.PlaySFX(audioEvent);
    }
}
