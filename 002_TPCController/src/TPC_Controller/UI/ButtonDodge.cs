/*
 * Dodge button for one serialized direction. It waits on the static action add event for a move
 * action and keeps it as a TPCActionMoveInput. Its Image is shown only while such an action is
 * held, and a click calls the dodge method for its direction. Subscriptions are made in Awake and
 * removed in OnDestroy.
 */
using TPC_Controller;
using UnityEngine;
using UnityEngine.UI;

namespace TPC_Controller.UI
{
	public class ButtonDodge : MonoBehaviour
	{
		public enum DodgeDirection
		{
			right,
			left,
			back,
			forward
		}

		[SerializeField]
		private DodgeDirection _direction;

		private TPCActionMoveInput _moveAction;

		/// <summary>
		/// Starts true so that Awake's false assignment passes the equality check and hides the
		/// Image.
		/// </summary>
		private bool btnEnable = true;

		private bool BtnEnable
		{
			get { return btnEnable; }
			set
			{
				if (btnEnable == value) return;
				GetComponent<Image>().enabled = value;
				btnEnable = value;
			}
		}

		private TPCActionMoveInput MoveAction
		{
			get { return _moveAction; }
			set
			{
				_moveAction = value;
				BtnEnable = _moveAction != null;
			}
		}

		private void Awake()
		{
			TPCStaticActionListner.OnAddAction += AddTPCAction;
			TPCStaticActionListner.OnRemoveAction += RemoveTPCAction;

			BtnEnable = false;

			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		private void OnDestroy()
		{
			TPCStaticActionListner.OnAddAction -= AddTPCAction;
			TPCStaticActionListner.OnRemoveAction -= RemoveTPCAction;
		}

		private void OnClick()
		{
			if (MoveAction != null)
				switch (_direction)
				{
					case DodgeDirection.right:
						MoveAction.DodgeToRight();
						break;
					case DodgeDirection.left:
						MoveAction.DodgeToLeft();
						break;
					case DodgeDirection.back:
						MoveAction.DodgeToBack();
						break;
					case DodgeDirection.forward:
						MoveAction.DodgeToForward();
						break;
				}
		}


		private void AddTPCAction(TPCAbstractAction action)
		{
			if (action.ActionType == TPCActionTypes.move)
			{
				// A move action that is not a TPCActionMoveInput gives null here, which hides the
				// button.
				MoveAction = action as TPCActionMoveInput;
			}
		}

		private void RemoveTPCAction(TPCAbstractAction action)
		{
			// The action is cleared only when the removed action is the instance held.
			if (MoveAction == action)
			{
				MoveAction = null;
			}
		}
	}
}
