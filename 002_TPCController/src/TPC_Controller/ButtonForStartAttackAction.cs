/*
 * Shows and wires a UI button for one serialized attack type. It listens to the static action add
 * and remove events and keeps the matching TPCActionAttack. Its Image is shown only while such an
 * action is held, and a click starts that action. Subscriptions made in Awake are removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TPC_Controller
{
	public class ButtonForStartAttackAction : MonoBehaviour
	{
		[SerializeField]
		private TPCActionAttack.AttackTypes _attackType;
		private TPCActionAttack _attackAction;

		/// <summary>
		/// Starts true so that the false set in Awake passes the equality check and really hides
		/// the Image.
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

		private TPCActionAttack AttackAction
		{
			get { return _attackAction; }
			set
			{
				_attackAction = value;
				BtnEnable = _attackAction != null;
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
			if (AttackAction != null)
				AttackAction.StartAction();
		}

		private void AddTPCAction(TPCAbstractAction action)
		{
			if (action.ActionType == TPCActionTypes.attack)
			{
				if ((action as TPCActionAttack).AttackType == _attackType)
				{
					AttackAction = action as TPCActionAttack;
				}
			}
		}

		private void RemoveTPCAction(TPCAbstractAction action)
		{
			// The action is cleared only when the removed action is the very instance held;
			// removing any other action leaves the button as it is.
			if (AttackAction == action)
			{
				AttackAction = null;
			}
		}
	}
}
