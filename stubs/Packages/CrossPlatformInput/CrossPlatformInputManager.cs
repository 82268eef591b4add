// Stand-in for Unity Standard Assets' CrossPlatformInputManager (not its code): virtual axes and
// buttons by name, written from the game's callers. Nothing generates input: a host or test sets
// axes (SetAxis or a registered VirtualAxis) and buttons (SetButtonDown/SetButtonUp). A press
// made during frame N (or between frames, after frame N ran) is seen by GetButtonDown during
// frame N + 1, so every reader of that frame sees it whatever its order.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, VirtualAxis> _axes = new Dictionary<string, VirtualAxis>();
        private static readonly Dictionary<string, VirtualButton> _buttons = new Dictionary<string, VirtualButton>();

        static CrossPlatformInputManager()
        {
            EngineHost.Resetting += () =>
            {
                _axes.Clear();
                _buttons.Clear();
            };
        }

        public static bool AxisExists(string name)
        {
            return _axes.ContainsKey(name);
        }

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (_axes.ContainsKey(axis.name))
            {
                Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
                return;
            }
            _axes.Add(axis.name, axis);
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            _axes.Remove(name);
        }

        // A registered virtual axis answers its value; any other name is read from the engine's Input.
        public static float GetAxis(string name)
        {
            VirtualAxis axis;
            if (_axes.TryGetValue(name, out axis))
            {
                return axis.GetValue;
            }
            return Input.GetAxis(name);
        }

        public static bool GetButton(string name)
        {
            VirtualButton button;
            return _buttons.TryGetValue(name, out button) && button.GetButton;
        }

        public static bool GetButtonDown(string name)
        {
            VirtualButton button;
            return _buttons.TryGetValue(name, out button) && button.GetButtonDown;
        }

        // Host/test entry: sets an axis, registering it first when it is not there yet.
        public static void SetAxis(string name, float value)
        {
            VirtualAxis axis;
            if (!_axes.TryGetValue(name, out axis))
            {
                axis = new VirtualAxis(name);
                RegisterVirtualAxis(axis);
            }
            axis.Update(value);
        }

        // Host/test entry: presses a button (GetButtonDown is true during the next frame only).
        public static void SetButtonDown(string name)
        {
            GetOrAddButton(name).Pressed();
        }

        // Host/test entry: releases a button (GetButton turns false).
        public static void SetButtonUp(string name)
        {
            GetOrAddButton(name).Released();
        }

        private static VirtualButton GetOrAddButton(string name)
        {
            VirtualButton button;
            if (!_buttons.TryGetValue(name, out button))
            {
                button = new VirtualButton(name);
                _buttons.Add(name, button);
            }
            return button;
        }

        public class VirtualAxis
        {
            private float _value;

            public VirtualAxis(string name)
            {
                this.name = name;
            }

            public string name { get; private set; }

            public float GetValue
            {
                get { return _value; }
            }

            public void Update(float value)
            {
                _value = value;
            }

            public void Remove()
            {
                VirtualAxis registered;
                if (_axes.TryGetValue(name, out registered) && registered == this)
                {
                    _axes.Remove(name);
                }
            }
        }

        public class VirtualButton
        {
            private bool _pressed;
            private int _pressedFrame = int.MinValue;

            public VirtualButton(string name)
            {
                this.name = name;
            }

            public string name { get; private set; }

            public void Pressed()
            {
                if (_pressed)
                {
                    return;
                }
                _pressed = true;
                _pressedFrame = Time.frameCount;
            }

            public void Released()
            {
                if (!_pressed)
                {
                    return;
                }
                _pressed = false;
            }

            public bool GetButton
            {
                get { return _pressed; }
            }

            public bool GetButtonDown
            {
                get { return _pressedFrame == Time.frameCount - 1; }
            }
        }
    }
}
