// Stand-in for FMOD Studio and FMOD for Unity (FMOD, FMOD.Studio, FMODUnity): silent events and buses whose state advances with the engine's frames; plays, stops and volumes are printed to stderr.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    internal class EventState
    {
        public string path;
        public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        public double position;
        public bool played, released, destroyed;
        public readonly Dictionary<string, float> parameters = new();

        // One frame: a fade-out ends, a playing event moves on; a released one-shot (no length without banks) ends after one frame of play.
        public void Advance(float seconds)
        {
            if (state == PLAYBACK_STATE.STOPPING) state = PLAYBACK_STATE.STOPPED;
            else if (state == PLAYBACK_STATE.PLAYING && released && played) state = PLAYBACK_STATE.STOPPED;
            else if (state == PLAYBACK_STATE.PLAYING) { position += seconds * 1000; played = true; }
            destroyed = released && state == PLAYBACK_STATE.STOPPED;
        }
    }

    public struct EventDescription
    {
        internal string path;

        public FMOD.RESULT getPath(out string path) { path = this.path; return FMOD.RESULT.OK; }

        public FMOD.RESULT getInstanceCount(out int count)
        {
            string p = path;
            count = FMODUnity.RuntimeManager.live.FindAll(s => s.path == p).Count;
            return FMOD.RESULT.OK;
        }
    }

    public struct EventInstance
    {
        internal EventState s;

        public bool isValid() => s != null && !s.destroyed;
        FMOD.RESULT Do(Action<EventState> action)
        {
            if (!isValid()) return FMOD.RESULT.ERR_INVALID_HANDLE;
            action(s);
            return FMOD.RESULT.OK;
        }

        public FMOD.RESULT getDescription(out EventDescription description)
        {
            description = new EventDescription { path = s?.path };
            return isValid() ? FMOD.RESULT.OK : FMOD.RESULT.ERR_INVALID_HANDLE;
        }

        public FMOD.RESULT start() => Do(s =>
        {
            Console.Error.WriteLine("[FMOD] play " + s.path);
            if (s.played) s.position = 0;
            s.played = false;
            s.state = PLAYBACK_STATE.PLAYING;
        });

        public FMOD.RESULT stop(STOP_MODE mode) => Do(s =>
        {
            if (s.state != PLAYBACK_STATE.STOPPED) Console.Error.WriteLine("[FMOD] stop " + s.path);
            if (s.state != PLAYBACK_STATE.STOPPED)
                s.state = mode == STOP_MODE.ALLOWFADEOUT ? PLAYBACK_STATE.STOPPING : PLAYBACK_STATE.STOPPED;
        });

        public FMOD.RESULT release() => Do(s => s.released = true);
        public void clearHandle() => s = null;
        public FMOD.RESULT setTimelinePosition(int position) => Do(s => s.position = position);
        public FMOD.RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false) => Do(s => s.parameters[name] = value);

        public FMOD.RESULT getTimelinePosition(out int position)
        {
            position = isValid() ? (int)s.position : 0;
            return isValid() ? FMOD.RESULT.OK : FMOD.RESULT.ERR_INVALID_HANDLE;
        }
    }

    public struct Bus
    {
        internal string path;

        public FMOD.RESULT setVolume(float volume)
        {
            Console.Error.WriteLine($"[FMOD] {path} volume {volume:0.00}");
            FMODUnity.RuntimeManager.busVolumes[path] = volume;
            return FMOD.RESULT.OK;
        }

        /// <summary>
        /// A default Bus has a null path, so this throws. FMOD instead returns an error code for an
        /// invalid handle.
        /// </summary>
        public FMOD.RESULT getVolume(out float volume)
        {
            volume = FMODUnity.RuntimeManager.busVolumes[path];
            return FMOD.RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public string Path;
        public bool IsNull => string.IsNullOrEmpty(Path);
    }

    public static class RuntimeManager
    {
        internal static readonly List<EventState> live = new();
        internal static readonly Dictionary<string, float> busVolumes = new();
        internal static void Reset() { live.Clear(); busVolumes.Clear(); }

        static RuntimeManager()
        {
            EngineLoop.OnUpdate += () =>
            {
                foreach (EventState s in live) s.Advance(Time.unscaledDeltaTime);
                live.RemoveAll(s => s.destroyed);
            };
        }

        /// <summary>
        /// Any path gives a bus here, starting at volume 1. FMOD for Unity throws
        /// BusNotFoundException for a bus that the loaded banks lack.
        /// </summary>
        public static Bus GetBus(string path)
        {
            busVolumes.TryAdd(path, 1f);
            return new Bus { path = path };
        }

        public static EventDescription GetEventDescription(EventReference eventReference) => new EventDescription { path = eventReference.Path };
        public static EventReference PathToEventReference(string path) => new EventReference { Path = path };

        /// <summary>
        /// Any path, even an empty or null one, gives a live instance here. FMOD for Unity throws
        /// EventNotFoundException for an event that is not in the banks.
        /// </summary>
        public static EventInstance CreateInstance(EventReference eventReference)
        {
            var state = new EventState { path = eventReference.Path };
            live.Add(state);
            return new EventInstance { s = state };
        }

        public static void PlayOneShot(EventReference eventReference)
        {
            EventInstance instance = CreateInstance(eventReference);
            instance.start();
            instance.release();
        }
    }
}
