// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (not Unity's code): `current` is the
// enabled EventSystem; there is no UI raycasting, so whether the pointer is over a UI object is
// what a host or test sets.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

        static EventSystem()
        {
            EngineHost.Resetting += () => s_Enabled.Clear();
        }

        // Host hook (not Unity's): what IsPointerOverGameObject answers.
        public bool pointerOverGameObject;

        public static EventSystem current
        {
            get { return s_Enabled.Count > 0 ? s_Enabled[s_Enabled.Count - 1] : null; }
        }

        public bool IsPointerOverGameObject()
        {
            return pointerOverGameObject;
        }

        protected virtual void OnEnable()
        {
            s_Enabled.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Enabled.Remove(this);
        }
    }
}
