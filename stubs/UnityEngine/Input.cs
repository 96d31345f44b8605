// Stand-in for the Unity engine's Input: the host sets the finger and keys for each frame; the
// finger is both touch 0 and the mouse, as on a touch device.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119 }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        private static bool fingerDown, fingerWasDown, fingerReleased;
        private static Vector2 fingerPos, lastFingerPos;
        private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

        /// <summary>
        /// mousePresent is fixed at true in this stub, while Unity reports whether a mouse device
        /// is actually detected.
        /// </summary>
        public static bool mousePresent { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return new Vector3(fingerPos.x, fingerPos.y, 0f); } }
        /// <summary>
        /// Only button 0 ever answers here, while Unity also reports buttons 1 and 2 for the right
        /// and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && fingerDown && !fingerWasDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && fingerReleased; }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static Touch[] touches
        {
            get
            {
                // At most one touch, finger 0, is ever reported here, while Unity lists every
                // finger on the screen.
                if (!fingerDown && !fingerReleased) return new Touch[0];
                TouchPhase phase = fingerReleased ? TouchPhase.Ended
                    : !fingerWasDown ? TouchPhase.Began
                    : fingerPos != lastFingerPos ? TouchPhase.Moved : TouchPhase.Stationary;
                Touch t = new Touch();
                t.fingerId = 0;
                t.position = fingerPos;
                t.phase = phase;
                return new Touch[] { t };
            }
        }

        // ---- the host's side ----
        /// <summary>Puts finger 0 down (or moves it) at a screen pixel for the next frame.</summary>
        public static void SetFinger(Vector2 position, bool down)
        {
            if (down)
            {
                fingerPos = position;
                fingerDown = true;
            }
            else if (fingerDown)
            {
                fingerPos = position;
                fingerDown = false;
                fingerReleased = true;
            }
        }
        /// <summary>Presses a key for the next frame; it is released after it.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); keysHeld.Add(key); }

        internal static void EndFrame()
        {
            fingerWasDown = fingerDown;
            lastFingerPos = fingerPos;
            fingerReleased = false;
            foreach (KeyCode k in keysDown) keysHeld.Remove(k);
            keysDown.Clear();
        }
        internal static void Reset()
        {
            fingerDown = fingerWasDown = fingerReleased = false;
            keysHeld.Clear();
            keysDown.Clear();
        }
    }
}
