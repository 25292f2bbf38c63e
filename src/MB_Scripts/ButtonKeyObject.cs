/*
 * Turns presses of a configured key, plus its digit or numpad twin, into press, release and
 * state-change events, gated by the BoolController on the same object. While the controller's
 * value is true, Update polls the keyboard each frame and routes edges through KeyPressed and
 * KeyReleased. The isPressed guard lets each event fire only on a real state change. When input
 * turns off, or the component is enabled or disabled, a release is forced so isPressed never stays
 * true. OnStateChanged also fires on key reassignment and on every controller change, so listeners
 * can redraw from a single event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

using UnityEngine.InputSystem;

namespace MB_Scripts
{
    [RequireComponent(typeof(BoolController))]
    public class ButtonKeyObject : MonoBehaviour
    {
        public UnityEvent OnKeyPressed = new UnityEvent();
        public UnityEvent OnKeyReleased = new UnityEvent();
        public UnityEvent OnStateChanged = new UnityEvent();

        public Key keyCode;

        public bool isPressed { get; private set; }

        /// <summary>
        /// Looked up with GetComponent on every access. RequireComponent keeps the component
        /// present.
        /// </summary>
        public BoolController receiveInputController => GetComponent<BoolController>();

        void Awake()
        {
            // Subscribed in Awake and removed only in OnDestroy, so controller changes are still
            // heard while this component is disabled.
            receiveInputController.onValueChanged.AddListener(OnReceiveInputControllerValueChanged);
        }
        void OnDestroy()
        {
            receiveInputController.onValueChanged.RemoveListener(OnReceiveInputControllerValueChanged);
        }

        void OnReceiveInputControllerValueChanged(bool value)
        {
            // Cutting input while the key is held releases it, because Update stops polling and
            // would never see the key go up. OnStateChanged fires for both values so views can
            // show the input state.
            if (!value)
            {
                KeyReleased();
            }
            OnStateChanged.Invoke();
        }

        void OnEnable()
        {
            // KeyReleased does nothing unless isPressed is true, so these calls only clear a press
            // left over from before.
            KeyReleased();
        }
        void OnDisable()
        {
            KeyReleased();
        }

        public void SetReceiveInput(bool value)
        {
            // Outside play mode the call is ignored and the controller is not touched.
            if (!Application.isPlaying)
            {
                return;
            }
            if (value)
            {
                receiveInputController.SetSameNormal();
            }
            else
            {
                receiveInputController.SetSameAlwaysFalse();
            }
        }

        public void AssignNewKey(Key keyCode)
        {
            this.keyCode = keyCode;
            OnStateChanged.Invoke();
        }

        void Update()
        {
            if (receiveInputController.value)
            {
                // Both checks cover keyCode and its twin. If a press and a release land in the
                // same frame, both run in order: OnKeyPressed fires, then OnKeyReleased, and
                // isPressed ends false.
                var pressed = getAllKeys().Any(key => Keyboard.current[key].wasPressedThisFrame);
                var released = getAllKeys().Any(key => Keyboard.current[key].wasReleasedThisFrame);
                if (pressed)
                {
                    KeyPressed();
                }
                if (released)
                {
                    KeyReleased();
                }
            }
        }
        
        IEnumerable<Key> getAllKeys()
        {
            // Digit3 gives Digit3 then Numpad3. Numpad7 gives Numpad7 then Digit7. Any other key
            // gives only keyCode.
            return getSameKeys().Prepend(keyCode);
        }
        IEnumerable<Key> getSameKeys()
        {
            return keyCode switch
            {
                Key.Digit0 => Enumerable.Repeat(Key.Numpad0, 1),
                Key.Digit1 => Enumerable.Repeat(Key.Numpad1, 1),
                Key.Digit2 => Enumerable.Repeat(Key.Numpad2, 1),
                Key.Digit3 => Enumerable.Repeat(Key.Numpad3, 1),
                Key.Digit4 => Enumerable.Repeat(Key.Numpad4, 1),
                Key.Digit5 => Enumerable.Repeat(Key.Numpad5, 1),
                Key.Digit6 => Enumerable.Repeat(Key.Numpad6, 1),
                Key.Digit7 => Enumerable.Repeat(Key.Numpad7, 1),
                Key.Digit8 => Enumerable.Repeat(Key.Numpad8, 1),
                Key.Digit9 => Enumerable.Repeat(Key.Numpad9, 1),
                Key.Numpad0 => Enumerable.Repeat(Key.Digit0, 1),
                Key.Numpad1 => Enumerable.Repeat(Key.Digit1, 1),
                Key.Numpad2 => Enumerable.Repeat(Key.Digit2, 1),
                Key.Numpad3 => Enumerable.Repeat(Key.Digit3, 1),
                Key.Numpad4 => Enumerable.Repeat(Key.Digit4, 1),
                Key.Numpad5 => Enumerable.Repeat(Key.Digit5, 1),
                Key.Numpad6 => Enumerable.Repeat(Key.Digit6, 1),
                Key.Numpad7 => Enumerable.Repeat(Key.Digit7, 1),
                Key.Numpad8 => Enumerable.Repeat(Key.Digit8, 1),
                Key.Numpad9 => Enumerable.Repeat(Key.Digit9, 1),
                _ => Enumerable.Empty<Key>()
            };
        }

        void KeyPressed()
        {
            // Holding both twins fires OnKeyPressed once. The second press finds isPressed already
            // true.
            if (!isPressed)
            {
                isPressed = true;
                OnKeyPressed.Invoke();
                OnStateChanged.Invoke();
            }
        }
        void KeyReleased()
        {
            if (isPressed)
            {
                isPressed = false;
                OnKeyReleased.Invoke();
                OnStateChanged.Invoke();
            }
        }
    }
}
