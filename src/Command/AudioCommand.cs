/*
 * Wraps AudioManager2 playback as debug-console commands. A name that starts with '/' has the
 * slash removed and is passed on as-is. Any other name gets the "Narrative/" prefix. For example,
 * "/UI/Click" becomes "UI/Click", while "Rain" becomes "Narrative/Rain".
 */
using IngameDebugConsole;
using UnityEngine.Scripting;

namespace Command
{
    public static class AudioCommand
    {
        /// <summary>
        /// Reset passes true as PlayBGM's second argument, and Continue passes false.
        /// </summary>
        public enum PlayBGMMode
        {
            Reset,
            Continue
        }
        
        [ConsoleMethod("PlayBGM","Play BGM")]
        [Preserve]
        public static void PlayBGM(string name)
        {
            // Defaults to Reset mode.
            PlayBGM(name, PlayBGMMode.Reset);
        }

        [ConsoleMethod("PlayBGM","Play BGM")]
        [Preserve]
        public static void PlayBGM(string name, PlayBGMMode mode)
        {
            // The name[1..] range drops only the leading slash, so "/" alone becomes an empty
            // name.
            if (name.StartsWith('/'))
            {
                AudioManager2.I.PlayBGM(name[1..], mode == PlayBGMMode.Reset);
            }
            else
            {
                AudioManager2.I.PlayBGM("Narrative/" + name, mode == PlayBGMMode.Reset);    
            }
        }
        
        [ConsoleMethod("StopBGM","Stop BGM")]
        [Preserve]
        public static void StopBGM()
        {
            AudioManager2.I.StopBGM();
        }

        [ConsoleMethod("PlaySFX","Play SFX")]
        [Preserve]
        public static void PlaySFX(string name)
        {
            if (name.StartsWith('/'))
            {
                AudioManager2.I.PlaySFX(name[1..]);
            }
            else 
            {
                AudioManager2.I.PlaySFX("Narrative/" + name); 
            }
        }

        [ConsoleMethod("PlayAmbience","Play Ambience")]
        [Preserve]
        public static void PlayAmbience(string name)
        {
            if (name.StartsWith('/'))
            {
                AudioManager2.I.PlayAmbience(name[1..]);
            }
            else 
            {
                AudioManager2.I.PlayAmbience("Narrative/" + name); 
            }
        }

        [ConsoleMethod("StopAmbience","Stop Ambience")]
        [Preserve]
        public static void StopAmbience(string name)
        {
            // Stopping uses the same path rule as playing, so the same name string reaches both
            // the play and the stop calls.
            if (name.StartsWith('/'))
            {
                AudioManager2.I.StopAmbience(name[1..]);
            }
            else 
            {
                AudioManager2.I.StopAmbience("Narrative/" + name); 
            }
        }

        [ConsoleMethod("StopAllAmbience","Stop All Ambience")]
        [Preserve]
        public static void StopAllAmbience()
        {
            // Takes no name and stops every ambience through a single manager call.
            AudioManager2.I.StopAllAmbiences();
        }
    }
}
