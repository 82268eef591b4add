/*
 * Turns drags on a UI area into cross-platform virtual axes and a UnityEvent. A press records the
 * start point, and each drag measures the offset from it, clamps it to half the rect width and
 * scales it to the range -1 to 1. Releasing sends zero. Axes are registered on enable, replacing
 * any existing axes with the same names, and removed on disable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.EventSystems;

public class MobileSwipeJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [System.Serializable]
    public class EventDataJoystick : UnityEvent<Vector2> {}

    public enum AxisOption
    { 
        Both, 
        OnlyHorizontal, 
        OnlyVertical  
    }
    
    public AxisOption AxesToUse = AxisOption.Both;
    public string HorizontalAxisName = "Horizontal";
    public string VerticalAxisName = "Vertical";

    private bool _useX; 
    private bool _useY; 

    private CrossPlatformInputManager.VirtualAxis _horizontalVirtualAxis;
    private CrossPlatformInputManager.VirtualAxis _verticalVirtualAxis;

    public Vector3 Delta;
    public EventDataJoystick OnDragJoystick;

    private RectTransform _rectTransform;
    private Vector2 _startPos;

    private void OnEnable()
    {
        CreateVirtualAxes();
    }

    private void Start()
    {
        _rectTransform = transform as RectTransform;
    }

    void UpdateVirtualAxes(Vector2 value)
    {
        Delta = value;
        // The offset arrives negated from OnDrag. Flipping y here and negating x when feeding the
        // horizontal axis gives both axes the drag direction, while the event receives x negated.
        // For example, with width 200 a drag 150 to the right clamps to (100, 0), so the
        // horizontal axis gets 1 and the event gets (-1, 0).
        Delta.y = -Delta.y;
        Delta /= _rectTransform.rect.width / 2; 

        if (_useX)
        {
            _horizontalVirtualAxis.Update(-Delta.x);
        }
        if (_useY)
        {
            _verticalVirtualAxis.Update( Delta.y);
        }

        OnDragJoystick.Invoke(Delta);
    }

    void CreateVirtualAxes()
    {
        // Axes with the same names are unregistered first, before new ones are registered under
        // those names.
        if (CrossPlatformInputManager.AxisExists(HorizontalAxisName)) 
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(HorizontalAxisName);
        }
        if (CrossPlatformInputManager.AxisExists(VerticalAxisName)) 
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(VerticalAxisName);
        }
        _useX = AxesToUse == AxisOption.Both || AxesToUse == AxisOption.OnlyHorizontal;
        _useY = AxesToUse == AxisOption.Both || AxesToUse == AxisOption.OnlyVertical;

        if (_useX)
        {
            _horizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(HorizontalAxisName);
            CrossPlatformInputManager.RegisterVirtualAxis(_horizontalVirtualAxis);
        }
        if (_useY)
        {
            _verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(VerticalAxisName);
            CrossPlatformInputManager.RegisterVirtualAxis(_verticalVirtualAxis);
        }
    }

    public void OnDrag(PointerEventData data)
    {
        var pos = (data.position - _startPos);
        var radius = _rectTransform.rect.width / 2;

        if (pos.magnitude > radius)
            pos = pos.normalized * radius;

        UpdateVirtualAxes(-pos);
    }

    public void OnPointerUp(PointerEventData data)
    {
        UpdateVirtualAxes(Vector3.zero);
    }

    public void OnPointerDown(PointerEventData data)
    {
        // pressPosition is the start point for every later drag offset.
        _startPos = data.pressPosition;
    }

    private void OnDisable()
    {
        if (_useX)
        {
            _horizontalVirtualAxis.Remove();
        }
        if (_useY)
        {
            _verticalVirtualAxis.Remove();
        }
    }
}
