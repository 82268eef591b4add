/*
 * Base for touch buttons shown with an active or an inactive image. Start adds an EventTrigger
 * whose PointerDown and PointerUp entries call the virtual BtnDown and BtnUp, and subclasses drive
 * BtnEnable from their Update. The empty virtual lifecycle methods let subclasses override them. A
 * subclass that overrides Start must call base.Start, or no pointer events arrive.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TPC_Controller.UI
{
	public class BaseBtnLogic : MonoBehaviour
	{
		[SerializeField]
		private Image _activeImage;
		public Image ActiveImage { get { return _activeImage; } set { _activeImage = value; } }

		[SerializeField]
		private Image _inactiveImage;
		public Image InactiveImage { get { return _inactiveImage; } set { _inactiveImage = value; } }

		/// <summary>
		/// Starts true, so a first true assignment changes nothing and the images keep their scene
		/// state until the first false.
		/// </summary>
		private bool btnEnable = true;

		protected bool BtnEnable
		{
			get { return btnEnable; }
			set
			{
				if (btnEnable == value) return;
				// Both images must be assigned before the state first changes.
				_activeImage.gameObject.SetActive(value);
				_inactiveImage.gameObject.SetActive(!value);
				btnEnable = value;
			}
		}

		protected virtual void Start()
		{
			var eventTrigger = gameObject.AddComponent<EventTrigger>();


			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerDown;
			// EventTrigger hands over BaseEventData; pointer entries carry PointerEventData, so
			// the cast holds for these two events.
			entry.callback.AddListener((BaseEventData data) => { BtnDown((PointerEventData)data); });

			eventTrigger.triggers.Add(entry);


			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerUp;
			entry.callback.AddListener((BaseEventData data) => { BtnUp((PointerEventData)data); });

			eventTrigger.triggers.Add(entry);
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void Update()
		{
		}

		protected virtual void BtnDown(PointerEventData data)
		{
		}

		protected virtual void BtnUp(PointerEventData data)
		{
		}
	}
}
