// Stand-in for the Input System's keyboard (UnityEngine.InputSystem): keys and text fed by the host or tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, AltGr = RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, LeftWindows = LeftMeta, RightWindows = RightMeta,
        LeftApple = LeftMeta, RightApple = RightMeta, LeftCommand = LeftMeta, RightCommand = RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete, CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, OEM1, OEM2, OEM3, OEM4, OEM5, IMESelected
    }

    public class ButtonControl
    {
        internal bool pressed, pressedThisFrame, releasedThisFrame;
        public bool isPressed => pressed;
        public bool wasPressedThisFrame => pressedThisFrame;
        public bool wasReleasedThisFrame => releasedThisFrame;
        public virtual string displayName { get; internal set; }
    }

    public sealed class KeyControl : ButtonControl
    {
        public Key keyCode { get; internal set; }
    }

    public sealed class AnyKeyControl : ButtonControl { }

    public struct IMECompositionString
    {
        readonly string text;
        public IMECompositionString(string text) { this.text = text; }
        public override string ToString() => text ?? "";
    }

    public class Keyboard
    {
        /// <summary>
        /// Always holds a keyboard in this stub, unlike the Input System, where current is null
        /// until a keyboard device exists.
        /// </summary>
        public static Keyboard current { get; private set; } = new Keyboard();
        readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();
        readonly Queue<(Key key, char? ch, string ime)> queue = new Queue<(Key, char?, string)>();
        readonly List<Key> toRelease = new List<Key>();
        readonly List<Key> toHold = new List<Key>(), toLift = new List<Key>();

        public event Action<char> onTextInput;
        public event Action<IMECompositionString> onIMECompositionChange;
        public string keyboardLayout { get; set; } = "US";
        public AnyKeyControl anyKey { get; } = new AnyKeyControl { displayName = "Any Key" };

        Keyboard()
        {
            foreach (Key k in Enum.GetValues(typeof(Key)))
                if (!keys.ContainsKey(k)) keys[k] = new KeyControl { keyCode = k, displayName = DisplayName(k) };
        }

        static string DisplayName(Key k)
        {
            var s = k.ToString();
            if (s.StartsWith("Digit")) return s.Substring(5);
            if (s.StartsWith("Numpad") && s.Length == 7) return "Num " + s.Substring(6);
            return k switch { Key.Backquote => "`", Key.Quote => "'", Key.Semicolon => ";", Key.Comma => ",", Key.Period => ".", Key.Slash => "/", Key.Backslash => "\\", Key.LeftBracket => "[", Key.RightBracket => "]", Key.Minus => "-", Key.Equals => "=", _ => s };
        }

        public KeyControl this[Key key] => keys[key];
        public KeyControl tabKey => keys[Key.Tab];
        public KeyControl f2Key => keys[Key.F2];
        public KeyControl f3Key => keys[Key.F3];
        public KeyControl f4Key => keys[Key.F4];

        /// Queues one typed character: its key goes down for a frame and the text reaches onTextInput.
        public void Type(char ch) => queue.Enqueue((KeyFor(ch), ch, null));
        /// Queues a press of one key for one frame, with the text it types if any.
        public void Press(Key key) => queue.Enqueue((key, key == Key.Backspace ? '\b' : key == Key.Tab ? '\t' : key == Key.Space ? ' ' : (char?)null, null));
        /// Queues a key going down and staying down (isPressed) until Release.
        public void Hold(Key key) => toHold.Add(key);
        public void Release(Key key) => toLift.Add(key);

        internal static Key KeyFor(char ch)
        {
            var c = char.ToUpperInvariant(ch);
            if (c >= 'A' && c <= 'Z') return Key.A + (c - 'A');
            if (c >= '1' && c <= '9') return Key.Digit1 + (c - '1');
            return c switch { '0' => Key.Digit0, ' ' => Key.Space, '\n' => Key.Enter, '\r' => Key.Enter, '\t' => Key.Tab, '\b' => Key.Backspace, '.' => Key.Period, ',' => Key.Comma, '-' => Key.Minus, '\'' => Key.Quote, '/' => Key.Slash, _ => Key.None };
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern void StandInSetKeyToggled(int key, int on);
        bool capsLockOn;

        internal void BeginFrame()
        {
            foreach (var k in keys.Values) { k.pressedThisFrame = k.releasedThisFrame = false; }
            foreach (var k in toRelease) { keys[k].pressed = false; keys[k].releasedThisFrame = true; }
            toRelease.Clear();
            foreach (var k in toLift) { keys[k].pressed = false; keys[k].releasedThisFrame = true; }
            foreach (var k in toHold) { keys[k].pressed = keys[k].pressedThisFrame = true; }
            toLift.Clear();
            toHold.Clear();
            // Any key is down while a held key is, and typed keys press it below.
            bool held = keys.Values.Any(k => k.pressed);
            anyKey.pressedThisFrame = held && !anyKey.pressed;
            anyKey.releasedThisFrame = anyKey.pressed && !held;
            anyKey.pressed = held;
            var events = queue.ToArray();
            queue.Clear();
            bool later = false;
            foreach (var (key, ch, ime) in events)
            {
                // A key let go (or pressed) this frame goes down again only in the next one, as a real key comes up first; what follows waits with it.
                if (later |= key != Key.None && (keys[key].releasedThisFrame || toRelease.Contains(key))) { queue.Enqueue((key, ch, ime)); continue; }
                if (ime != null) { EngineLoop.Raise(onIMECompositionChange, h => h(new IMECompositionString(ime))); continue; }
                if (key != Key.None && !toRelease.Contains(key))
                {
                    var kc = keys[key];
                    kc.pressed = kc.pressedThisFrame = true;
                    if (key == Key.CapsLock) StandInSetKeyToggled(0x14, (capsLockOn = !capsLockOn) ? 1 : 0);
                    toRelease.Add(key);
                    anyKey.pressed = anyKey.pressedThisFrame = true;
                    anyKey.releasedThisFrame = false;
                }
                if (ch.HasValue) EngineLoop.Raise(onTextInput, h => h(ch.Value));
            }
        }

        internal static void Reset()
        {
            if (current.capsLockOn) StandInSetKeyToggled(0x14, 0);
            current = new Keyboard();
        }
    }
}
