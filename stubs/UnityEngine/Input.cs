// Stand-in for Unity's UnityEngine.Input, Touch and KeyCode (not Unity's code).
// Nothing generates input: a host or test sets the state with the Set* members (not Unity's API).
// A change made at frame N (Time.frameCount) is a "Down"/"Up" during frame N + 1, the next frame the game runs.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only None and Escape are defined here, with Unity's values, while Unity's KeyCode has many
    /// more members.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        private struct ButtonState
        {
            public bool held;
            public int changedFrame;
        }

        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static readonly Dictionary<KeyCode, ButtonState> _keys = new Dictionary<KeyCode, ButtonState>();
        private static readonly Dictionary<int, ButtonState> _mouseButtons = new Dictionary<int, ButtonState>();
        private static Touch[] _touches = new Touch[0];

        static Input()
        {
            EngineHost.Resetting += Clear;
        }

        // Settable by a host or test (Unity's is read-only).
        public static Vector3 mousePosition { get; set; }

        public static Touch[] touches
        {
            get { return (Touch[])_touches.Clone(); }
        }

        public static float GetAxis(string axisName)
        {
            float v;
            // An axis name that was never set gives 0 here, unlike Unity, which throws an
            // ArgumentException for an axis not set up in the input manager.
            return _axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            ButtonState s = Get(_keys, key);
            return s.held && IsThisFrame(s);
        }

        public static bool GetMouseButtonDown(int button)
        {
            ButtonState s = Get(_mouseButtons, button);
            return s.held && IsThisFrame(s);
        }

        public static bool GetMouseButtonUp(int button)
        {
            ButtonState s = Get(_mouseButtons, button);
            return !s.held && IsThisFrame(s);
        }

        // ---- Host / test setters (not Unity's API) ----

        public static void SetAxis(string axisName, float value)
        {
            _axes[axisName] = value;
        }

        public static void SetKey(KeyCode key, bool held)
        {
            Set(_keys, key, held);
        }

        public static void SetMouseButton(int button, bool held)
        {
            Set(_mouseButtons, button, held);
        }

        public static void SetTouches(params Touch[] touches)
        {
            _touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        public static void Clear()
        {
            _axes.Clear();
            _keys.Clear();
            _mouseButtons.Clear();
            _touches = new Touch[0];
            mousePosition = Vector3.zero;
        }

        private static ButtonState Get<TKey>(Dictionary<TKey, ButtonState> states, TKey key)
        {
            ButtonState s;
            if (!states.TryGetValue(key, out s))
            {
                s.changedFrame = int.MinValue;
            }
            return s;
        }

        private static void Set<TKey>(Dictionary<TKey, ButtonState> states, TKey key, bool held)
        {
            ButtonState s = Get(states, key);
            if (s.held != held)
            {
                s.held = held;
                s.changedFrame = Time.frameCount;
                states[key] = s;
            }
        }

        private static bool IsThisFrame(ButtonState s)
        {
            return s.changedFrame == Time.frameCount - 1;
        }
    }
}
