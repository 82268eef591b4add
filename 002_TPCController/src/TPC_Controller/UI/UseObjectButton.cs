/*
 * Turns a UI button into a launcher for one interaction. A click starts the interaction, and every
 * physics step moves the button to the screen projection of the interaction's submissive object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller.UI
{
	public class UseObjectButton : MonoBehaviour
	{
		private Interaction _interaction = null;
		public Interaction InteractionOnClick
		{
			get{ return _interaction; }
			set{ _interaction = value; }
		}

		void Start()
		{
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		void OnClick()
		{
			if( _interaction==null )
			{
				return;
			}

			_interaction.Start();
		}

		void FixedUpdate()
		{
			if( _interaction==null || Camera.main==null )
			{
				return;
			}

			transform.position = Camera.main.WorldToScreenPoint( _interaction.SubmessiveObject.ObjTransform.position );
		}
	}
}
