// Stand-in for the Unity engine (UnityEngine): Input as the host sets it for each frame - touches,
// mouse and keys - with Touch, TouchPhase and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    /// <summary>Only the keys the game reads, with Unity's values.</summary>
    public enum KeyCode
    {
        A = 97,
        D = 100,
        M = 109,
        N = 110,
        Q = 113,
        R = 114
    }

    public struct Touch
    {
        private readonly int finger;
        private readonly Vector2 touchPosition;
        private readonly Vector2 touchDelta;
        private readonly TouchPhase touchPhase;

        /// <summary>For the host, which plays the touch screen.</summary>
        public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
        {
            finger = fingerId;
            touchPosition = position;
            touchDelta = deltaPosition;
            touchPhase = phase;
        }

        public int fingerId => finger;
        public Vector2 position => touchPosition;
        public Vector2 deltaPosition => touchDelta;
        public TouchPhase phase => touchPhase;
    }

    public static class Input
    {
        private static Touch[] nextTouches;
        private static Touch[] touchesNow = new Touch[0];
        private static Vector3 nextMousePosition;
        private static bool nextMouseHeld;
        private static Vector3 mouseNow;
        private static bool mouseHeld;
        private static bool mouseHeldBefore;
        private static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keysNow = new HashSet<KeyCode>();

        /// <summary>When false, only the first touch is reported.</summary>
        public static bool multiTouchEnabled { get; set; } = true;

        public static int touchCount => multiTouchEnabled ? touchesNow.Length : System.Math.Min(1, touchesNow.Length);

        public static Touch[] touches
        {
            get
            {
                Touch[] copy = new Touch[touchCount];
                System.Array.Copy(touchesNow, copy, copy.Length);
                return copy;
            }
        }

        public static Vector3 mousePosition => mouseNow;

        /// <summary>
        /// Any button but 0 always reads as not held in this stub, unlike Unity, which also tracks
        /// the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseHeld && !mouseHeldBefore;

        public static bool GetMouseButtonUp(int button) => button == 0 && !mouseHeld && mouseHeldBefore;

        public static bool GetKeyDown(KeyCode key) => keysNow.Contains(key);

        /// <summary>The host presses no named button ("Jump", "Roll"): it swipes instead.</summary>
        public static bool GetButtonDown(string buttonName) => false;

        internal static void SetTouches(Touch[] touches) => nextTouches = touches ?? new Touch[0];

        internal static void SetMouse(Vector3 position, bool held)
        {
            nextMousePosition = position;
            nextMouseHeld = held;
        }

        internal static void PressKey(KeyCode key) => nextKeys.Add(key);

        internal static void BeginFrame()
        {
            touchesNow = nextTouches ?? new Touch[0];
            nextTouches = null;
            mouseHeldBefore = mouseHeld;
            mouseHeld = nextMouseHeld;
            mouseNow = nextMousePosition;
            keysNow = nextKeys;
            nextKeys = new HashSet<KeyCode>();
        }

        internal static void EndFrame()
        {
            touchesNow = new Touch[0];
            keysNow.Clear();
        }

        internal static void Reset()
        {
            nextTouches = null;
            touchesNow = new Touch[0];
            nextMousePosition = Vector3.zero;
            nextMouseHeld = false;
            mouseNow = Vector3.zero;
            mouseHeld = false;
            mouseHeldBefore = false;
            nextKeys = new HashSet<KeyCode>();
            keysNow = new HashSet<KeyCode>();
            multiTouchEnabled = true;
        }
    }
}
