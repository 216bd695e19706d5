// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode: input as state the host sets
// (mousePosition, SetMouseButton, SetKey, SetTouches). "Down" and "Up" hold for the frame in which
// the state changed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        A = 97,
        R = 114,
        RightArrow = 275,
        LeftArrow = 276
    }

    /// <summary>
    /// Only Began and Ended are defined here, whereas Unity's TouchPhase also has Moved, Stationary
    /// and Canceled.
    /// </summary>
    public enum TouchPhase
    {
        Began = 0,
        Ended = 3
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly bool[] buttons = new bool[3], lastButtons = new bool[3];
        static Touch[] touchList = new Touch[0];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }
        public static bool GetMouseButton(int button) { return buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return buttons[button] && !lastButtons[button]; }

        public static int touchCount { get { return touchList.Length; } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        public static void SetMouseButton(int button, bool down) { buttons[button] = down; }
        public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
        public static void SetTouches(params Touch[] touches) { touchList = touches ?? new Touch[0]; }

        internal static void EndFrame()
        {
            buttons.CopyTo(lastButtons, 0);
            lastKeys.Clear();
            lastKeys.UnionWith(keys);
        }

        internal static void Reset()
        {
            for (int i = 0; i < buttons.Length; i++) buttons[i] = lastButtons[i] = false;
            touchList = new Touch[0];
            keys.Clear();
            lastKeys.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
