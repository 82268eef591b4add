// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData and PointerEventData (not Unity's code):
// plain data that a host or test fills before calling a handler.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public EventSystem eventSystem { get; private set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        // Screen position of the pointer now, and where it went down.
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
    }
}
