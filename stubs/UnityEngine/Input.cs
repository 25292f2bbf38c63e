// Stand-in for the old UnityEngine.Input calls the game makes, answered from the stand-in keyboard.
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, RightShift = 303, LeftControl = 306, RightControl = 305, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static Key ToKey(KeyCode k)
        {
            if (k >= KeyCode.A && k <= KeyCode.Z) return Key.A + (k - KeyCode.A);
            if (k >= KeyCode.Alpha1 && k <= KeyCode.Alpha9) return Key.Digit1 + (k - KeyCode.Alpha1);
            if (k >= KeyCode.F1 && k <= KeyCode.F12) return Key.F1 + (k - KeyCode.F1);
            return k switch
            {
                KeyCode.Alpha0 => Key.Digit0, KeyCode.Backspace => Key.Backspace, KeyCode.Tab => Key.Tab, KeyCode.Return => Key.Enter, KeyCode.Escape => Key.Escape, KeyCode.Space => Key.Space,
                KeyCode.UpArrow => Key.UpArrow, KeyCode.DownArrow => Key.DownArrow, KeyCode.LeftArrow => Key.LeftArrow, KeyCode.RightArrow => Key.RightArrow,
                KeyCode.LeftShift => Key.LeftShift, KeyCode.RightShift => Key.RightShift, KeyCode.LeftControl => Key.LeftCtrl, KeyCode.RightControl => Key.RightCtrl, _ => Key.None
            };
        }

        public static bool GetKeyDown(KeyCode k) => ToKey(k) is var key && key != Key.None && Keyboard.current[key].wasPressedThisFrame;
        /// <summary>
        /// Mouse state is fixed here: no button ever counts as pressed, and position and scroll are
        /// always zero, unlike Unity, which reports the real mouse.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => false;
        public static Vector3 mousePosition => Vector3.zero;
        public static Vector2 mouseScrollDelta => Vector2.zero;
    }
}
