/*
 * Drives a hold-to-block touch control. Pointer down and up only set a pressed flag. Each frame,
 * Update copies the player's look target, then sends the BlockStart action while the button is
 * pressed and a target exists, or BlockStop otherwise. The UserController is looked up from the
 * listener's TPCHuman on first need, so nothing is sent until that human exists.
 */
using UnityEngine;
using TPC_Controller;
using UnityEngine.EventSystems;

public class BtnBlockOnDown : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private UserController _user;

	/// <summary>
	/// Holds a copy of the user's LookTarget. The setter reacts on a change: it sends BlockStart
	/// when a target appears during a press and BlockStop when the target is lost, before Update's
	/// own per-frame calls.
	/// </summary>
	private Transform _loockTarget;
	public Transform LoockTarget
	{
		get { return _loockTarget; }
		set
		{
			if (_loockTarget != value)
			{
				if (value != null)
				{
					if (_isPressed)
						if (TPCStaticActionListner.TPCHuman != null)
							if (TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStart != null)
								TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStart.StartAction();
				}
				else
				{
					if (TPCStaticActionListner.TPCHuman != null)
						if (TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStop != null)
							TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStop.StartAction();
				}
			}
			_loockTarget = value;
		}
	}

	private bool _isPressed;

	private void Update()
	{
		// On the frame that finds the controller, LoockTarget is left as it was and is first
		// copied on the next frame.
		if (_user == null)
		{
			if (TPCStaticActionListner.TPCHuman != null)
				_user = TPCStaticActionListner.TPCHuman.ObjTransform.GetComponent<UserController>();
		}
		else
		{
			LoockTarget = _user.LookTarget;
		}

		if (TPCStaticActionListner.TPCHuman == null) return;

		if (_isPressed)
		{
			if (LoockTarget != null && TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStart != null)
				TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStart.StartAction();
		}

		// This also runs on every frame the button sits idle, so BlockStop is sent each frame, not
		// only on release.
		if (LoockTarget == null || !_isPressed)
		{
			if (TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStop != null)
				TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStop.StartAction();
		}
	}


	public void OnPointerDown(PointerEventData eventData)
	{
		_isPressed = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		_isPressed = false;
	}
}
