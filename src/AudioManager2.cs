/*
 * Routes FMOD playback through a ScriptableObject singleton that is initialized at subsystem
 * registration, before any scene loads: it looks up the master, BGM and SFX buses and connects
 * each volume variable to the setter for its bus. Background music is a single instance whose
 * timeline position is saved per event path when it stops, so replaying a track resumes where it
 * left off. Sound effects are fire-and-forget one-shots, and ambiences are reference-counted by
 * event path, so overlapping requests share one instance. The string overloads prepend a category
 * folder and forward to the EventReference overloads, and blank paths either stop the music or are
 * ignored.
 */
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class AudioManager2 : SingletonSO<AudioManager2>
{
    /// <summary>
    /// Bus paths are resolved once in InitializeInstance; the event prefixes are joined with the
    /// caller's short name, e.g. "game" becomes "event:/BGM/game".
    /// </summary>
    public const string MASTER_BUS_PATH = "bus:/";
    public const string BGM_BUS_PATH = "bus:/BGM";
    public const string SFX_BUS_PATH = "bus:/SFX";

    public const string BGM_EVENT_PATH = "event:/BGM/";
    public const string SFX_EVENT_PATH = "event:/SFX/";
    public const string AMBIENCE_EVENT_PATH = "event:/Ambience/";

    /// <summary>
    /// Holds at most one playing track; StopBGM clears the handle, so isValid() is false whenever
    /// no music is playing.
    /// </summary>
    public EventInstance bgmInstance;

    public FloatVariable masterVolume;
    public FloatVariable bgmVolume;
    public FloatVariable sfxVolume;

    /// <summary>
    /// Timeline positions from getTimelinePosition, in milliseconds, keyed by full event path;
    /// entries are overwritten on each stop and never removed.
    /// </summary>
    private Dictionary<string, int> _lastPlayedTime = new();
    /// <summary>
    /// Each ambience path maps to its instance and a count of the play requests not yet matched by
    /// a stop.
    /// </summary>
    private Dictionary<string, ValueCount<EventInstance>> _playingAmbiences = new();

    private Bus _masterBus;
    private Bus _bgmBus;
    private Bus _sfxBus;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void Initialize()
    {
        I.InitializeInstance();
    }

    public void InitializeInstance()
    {
        _masterBus = RuntimeManager.GetBus(MASTER_BUS_PATH);
        _bgmBus = RuntimeManager.GetBus(BGM_BUS_PATH);
        _sfxBus = RuntimeManager.GetBus(SFX_BUS_PATH);

        SettingManager.ConnectToPlayerPrefs(masterVolume, UpdateMasterVolume);
        SettingManager.ConnectToPlayerPrefs(bgmVolume, UpdateBGMVolume);
        SettingManager.ConnectToPlayerPrefs(sfxVolume, UpdateSFXVolume);
    }

    private void UpdateMasterVolume(float value)
    {
        _masterBus.setVolume(value);
    }

    private void UpdateBGMVolume(float value)
    {
        _bgmBus.setVolume(value);
    }

    private void UpdateSFXVolume(float value)
    {
        _sfxBus.setVolume(value);
    }

    /// <summary>
    /// The three overloads reduce a reference or an instance to its description's path, which
    /// serves as the dictionary key and as the identity when comparing tracks.
    /// </summary>
    private string getEventPath(EventReference eventReference)
    {
        return getEventPath(RuntimeManager.GetEventDescription(eventReference));
    }

    private string getEventPath(EventInstance eventInstance)
    {
        eventInstance.getDescription(out EventDescription description);
        return getEventPath(description);
    }

    private string getEventPath(EventDescription eventDescription)
    {
        eventDescription.getPath(out string path);
        return path;
    }

    /// <summary>
    /// Call with path of the music you want to play, e.g. 'game', or just empty string to stop without playing anything else.
    /// </summary>
    public void PlayBGM(string bgmPath, bool reset = false)
    {
        if (string.IsNullOrWhiteSpace(bgmPath))
        {
            StopBGM();
            return;
        }

        PlayBGM(RuntimeManager.PathToEventReference(BGM_EVENT_PATH + bgmPath), reset);
    }

    public void PlayBGM(EventReference bgmEventRef, bool reset = false)
    {
        if (bgmEventRef.IsNull)
        {
            StopBGM();
            return;
        }

        string bgmEventPath = getEventPath(bgmEventRef);

        if (bgmInstance.isValid())
        {
            string currentPlayingBGMEventPath = getEventPath(bgmInstance);

            // Asking for the track that is already playing returns without restarting it, so reset
            // has no effect in that case.
            if (bgmEventPath == currentPlayingBGMEventPath)
                return;
        }

        // Stopping first stores the old track's position before its handle is replaced.
        StopBGM();

        bgmInstance = RuntimeManager.CreateInstance(bgmEventRef);

        // If "game" was stopped at 42000 ms, a later PlayBGM("game") starts from 42000, while
        // reset: true starts from the beginning and leaves the stored position untouched.
        if (!reset && _lastPlayedTime.TryGetValue(bgmEventPath, out int time))
        {
            bgmInstance.setTimelinePosition(time);
        }

        bgmInstance.start();
    }

    /// <summary>
    /// Set the BGM parameter. Only works for FMOD Studio's parameter and local parameters.
    /// </summary>
    public void SetBGMParameter(string parameterName, float parameterValue)
    {
        bgmInstance.setParameterByName(parameterName, parameterValue);
    }

    public void StopBGM()
    {
        if (!bgmInstance.isValid())
            return;

        string currentPlayingBGMEventPath = getEventPath(bgmInstance);
        // The position is read before stop and release so that the next PlayBGM of this path can
        // resume from it.
        bgmInstance.getTimelinePosition(out int time);

        if (_lastPlayedTime.ContainsKey(currentPlayingBGMEventPath))
        {
            _lastPlayedTime[currentPlayingBGMEventPath] = time;
        }
        else
        {
            _lastPlayedTime.Add(currentPlayingBGMEventPath, time);
        }

        bgmInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        // Release lets FMOD free the instance once its fade-out finishes; clearHandle then makes
        // later StopBGM and PlayBGM calls see no current track.
        bgmInstance.release();
        bgmInstance.clearHandle();
    }

    public void PlaySFX(string sfxPath)
    {
        if (string.IsNullOrWhiteSpace(sfxPath))
        {
            return;
        }

        PlaySFX(RuntimeManager.PathToEventReference(SFX_EVENT_PATH + sfxPath));
    }

    public void PlaySFX(EventReference sfxEventRef)
    {
        if (sfxEventRef.IsNull)
            return;

        // No handle is kept, so a one-shot cannot be stopped or changed through this class.
        RuntimeManager.PlayOneShot(sfxEventRef);
    }

    public void PlayAmbience(string ambiencePath)
    {
        if (string.IsNullOrWhiteSpace(ambiencePath))
        {
            return;
        }

        PlayAmbience(RuntimeManager.PathToEventReference(AMBIENCE_EVENT_PATH + ambiencePath));
    }

    public void PlayAmbience(EventReference ambienceEventRef)
    {
        if (ambienceEventRef.IsNull)
            return;

        string ambienceEventPath = getEventPath(ambienceEventRef);

        // A repeated request for an ambience that is already playing only raises its count and
        // does not restart the sound.
        if (_playingAmbiences.TryGetValue(ambienceEventPath, out ValueCount<EventInstance> playingAmbience))
        {
            playingAmbience.Add();
        }
        else
        {
            EventInstance newAmbienceInstance = RuntimeManager.CreateInstance(ambienceEventRef);

            _playingAmbiences.Add(ambienceEventPath, new ValueCount<EventInstance>(newAmbienceInstance, 1));

            newAmbienceInstance.start();
        }
    }

    public void StopAmbience(string ambiencePath)
    {
        if (string.IsNullOrWhiteSpace(ambiencePath))
        {
            return;
        }

        StopAmbience(RuntimeManager.PathToEventReference(AMBIENCE_EVENT_PATH + ambiencePath));
    }

    public void StopAmbience(EventReference ambienceEventRef)
    {
        if (ambienceEventRef.IsNull)
            return;

        string ambienceEventPath = getEventPath(ambienceEventRef);

        // Each stop undoes one play: after two PlayAmbience calls the first StopAmbience keeps it
        // playing and the second fades it out and removes the entry; stopping a path that was
        // never played does nothing.
        if (_playingAmbiences.TryGetValue(ambienceEventPath, out ValueCount<EventInstance> playingAmbience))
        {
            playingAmbience.Remove();

            if (playingAmbience.IsEmpty())
            {
                playingAmbience.value.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                playingAmbience.value.release();
                _playingAmbiences.Remove(ambienceEventPath);
            }
        }
    }

    /// <summary>
    /// Counts are ignored here, so every ambience fades out and all entries are dropped at once.
    /// </summary>
    public void StopAllAmbiences()
    {
        foreach (var ambiencePair in _playingAmbiences.Values)
        {
            ambiencePair.value.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            ambiencePair.value.release();
        }

        _playingAmbiences.Clear();
    }
}
