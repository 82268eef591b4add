/*
 * Shows the Image only while an action of the serialized type is present, switched by the static
 * add and remove events. No count is kept, so visibility follows the last add or remove event of
 * that type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TPC_Controller
{
	public class ButtonShowerByActionType : MonoBehaviour
	{
		[SerializeField]
		private TPCActionTypes _actionType = TPCActionTypes.inputJump;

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

		private void Awake()
		{
			TPCStaticActionListner.OnAddAction += AddTPCAction;
			TPCStaticActionListner.OnRemoveAction += RemoveTPCAction;

			BtnEnable = false;
		}

		private void OnDestroy()
		{
			TPCStaticActionListner.OnAddAction -= AddTPCAction;
			TPCStaticActionListner.OnRemoveAction -= RemoveTPCAction;
		}


		private void AddTPCAction(TPCAbstractAction action)
		{
			if (action.ActionType == _actionType)
			{
				BtnEnable = true;
			}
		}

		private void RemoveTPCAction(TPCAbstractAction action)
		{
			if (action.ActionType == _actionType)
			{
				BtnEnable = false;
			}
		}
	}
}
