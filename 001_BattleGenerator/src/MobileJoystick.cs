using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

public class MobileJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	public int MovementRange = 100;

	public AxisOption axesToUse = AxisOption.Both; // The options for the axes that the still will use
	public string horizontalAxisName = "Horizontal";  // The name given to the horizontal axis for the cross platform input
	public string verticalAxisName = "Vertical";      // The name given to the vertical axis for the cross platform input

	Vector2 m_StartPos;
	bool m_UseX; // Toggle for using the x axis
	bool m_UseY; // Toggle for using the Y axis
	CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis; // Reference to the joystick in the cross platform input
	CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis; // Reference to the joystick in the cross platform input

	public TypeJoystick typeJoystick = TypeJoystick.MOVING;

	public Animator joyAnimator;
	public RectTransform trBackGround;
	public RectTransform trStick;

	#region OnEnable & Start

	private bool isFirstTouch = false;

	void OnEnable()
	{
		if(typeJoystick == TypeJoystick.MOVING)
			CreateVirtualAxes();
		else if(typeJoystick == TypeJoystick.ROTATION)
		{
		}
	}

	void Start()
	{
		m_StartPos = trStick.position;
		joyAnimator.SetBool("IsActiveJoy", true);
	}

	public bool isDebugJoystick2_EditMode = false;

	#endregion

	#region Events

	public Vector3 delta;
	// Stick offset from the start position over MovementRange, not clamped to 1; y up is positive.
	public Vector2 CurrentJoystickPositionUnclamped { get; private set; }
	void UpdateVirtualAxes(Vector2 value)
	{
		delta = m_StartPos - value;
		delta.y = -delta.y;
		delta /= MovementRange;


		if(typeJoystick == TypeJoystick.MOVING)
		{
	        if (m_UseX) m_HorizontalVirtualAxis.Update(-delta.x);
	        if (m_UseY) m_VerticalVirtualAxis.Update(delta.y);
		}

		onDragJoystick.Invoke(delta);
    }

	#endregion

	#region CreateVirtualAxis and Remove
	void CreateVirtualAxes()
	{
		// set axes to use
        m_UseX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
        m_UseY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);

        // create new axes based on axes to use
        if (m_UseX)
        {
			m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
			CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
		}
        if (m_UseY)
        {
			m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
			CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
		}
	}
	#endregion

	#region Dragging events

	public void OnDrag(PointerEventData data)
	{
		isMovingJoystick = true;

		Vector2 newPos = data.position - m_StartPos;

		// Before the clamp, so a long swipe reads above 1 (a kick starts above 1.5 up).
		CurrentJoystickPositionUnclamped = newPos / MovementRange;

		newPos.x = Mathf.Clamp(newPos.x, -MovementRange, MovementRange);
		newPos.y = Mathf.Clamp(newPos.y, -MovementRange, MovementRange);

		trStick.position = m_StartPos + newPos;
		UpdateVirtualAxes(trStick.position);
	}
	#endregion

	#region Pointer Events

	public void OnPointerUp(PointerEventData data)
	{
		isMovingJoystick = false;
		CurrentJoystickPositionUnclamped = Vector2.zero;
		trStick.position = m_StartPos;
		UpdateVirtualAxes(m_StartPos);

		trStick.position = m_StartPos;

		joyAnimator.SetBool("IsActiveJoy", false);
	}

	public void OnPointerDown(PointerEventData data)
	{
		if(!isFirstTouch)
		{
			isFirstTouch = true;
			m_StartPos = trStick.position;
		}
			

		trStick.position = data.position;

	  	if (trBackGround!=null)
	  		trBackGround.position = data.position;

		m_StartPos = data.position;

		joyAnimator.SetBool("IsActiveJoy", true);
		isMovingJoystick = true;
	}
	[HideInInspector]public bool isMovingJoystick = false;
	#endregion

	void OnDisable()
	{
		if(typeJoystick == TypeJoystick.MOVING)
		{
	        // remove the joysticks from the cross platform input
	        if (m_UseX) m_HorizontalVirtualAxis.Remove();
	        if (m_UseY) m_VerticalVirtualAxis.Remove();
		}
	}

	public EventDataJoystick onDragJoystick;
	[System.Serializable]
	public class EventDataJoystick:UnityEvent<Vector2>{}

	#region Enumerators

	public enum TypeJoystick
	{
		MOVING,
		ROTATION
	}

	public enum AxisOption
	{
		Both, // Use both
		OnlyHorizontal, // Only horizontal
        OnlyVertical // Only vertical
	}

	#endregion
}
