/*
 * Relays one character's actions and interactions to static events, so listeners need no reference
 * to the character. Start looks up the Human on this object, replays its current active
 * interactions to OnAddInteraction, and then subscribes to its add and remove events. OnDestroy
 * replays them all as removals and unsubscribes. While enabled, the component is registered as a
 * handler with the TPCController, whose actions arrive through AddTPCAction and RemoveTPCAction.
 * The action classes below wrap callbacks that StartAction runs.
 */
using UnityEngine;

namespace TPC_Controller
{
	using DZInteractiveObject;

	public class TPCStaticActionListner : MonoBehaviour, ITPCActionsHandler
	{
		/// <summary>
		/// These fields are static, so all instances share them, and a second instance overwrites
		/// the first one's transform and Human.
		/// </summary>
		private static Transform _tpcTransform;
		private static Human _human = null;

		public static System.Action<TPCAbstractAction> OnAddAction;
		public static System.Action<TPCAbstractAction> OnRemoveAction;

		public static System.Action<Interaction> OnAddInteraction;
		public static System.Action<Interaction> OnRemoveInterection;


		public static TPC_Controller.DZInteractiveObject.Human TPCHuman
		{
			get{ return _human; }
		}
		void Start()
		{
			_tpcTransform = transform;
			// Existing interactions are replayed before subscribing, so listeners that are
			// registered by now learn of them. Listeners that subscribe after this point only hear
			// about later additions.
			_human = InteractiveObject.Get(_tpcTransform) as Human;

			foreach(var intr in _human.ActiveInteractions)
			{
				if(OnAddInteraction!=null)
				{
					OnAddInteraction(intr);
				}
			}
			
			_human.OnAddActiveInteraction += AddInteraction;
			_human.OnRemoveActiveInteraction += RemoveInteraction;
		}

		void OnDestroy()
		{
			// The transform is cleared even when no Human was found; the rest of the cleanup needs
			// the Human and stops early without it.
			_tpcTransform = null;

			if( _human==null ){
				return;
			}

			foreach(var intr in _human.ActiveInteractions)
			{
				if(OnRemoveInterection!=null)
				{
					OnRemoveInterection(intr);
				}
			}

			_human.OnAddActiveInteraction -= AddInteraction;
			_human.OnRemoveActiveInteraction -= RemoveInteraction;
			_human = null;
		}
		
		void Update()
		{
		}

		public static Transform TPCTransform
		{
			get{return _tpcTransform;}
		}

		/// <summary>
		/// Expects a TPCController on the same object. Registration follows the enabled state, so a
		/// disabled listener receives no actions.
		/// </summary>
		private void OnEnable()
		{
			GetComponent<TPCController>().AddHandler(this);
		}
		private void OnDisable()
		{
			GetComponent<TPCController>().RemoveHandler(this);
		}
		
		public void AddTPCAction(TPCAbstractAction action)
		{
			if(OnAddAction!=null)
			{
				OnAddAction(action);
			}
		}
		public void RemoveTPCAction(TPCAbstractAction action)
		{
			if(OnRemoveAction!=null)
			{
				OnRemoveAction(action);
			}
		}

		void AddInteraction(Interaction intr)
		{
			if(OnAddInteraction!=null)
			{
				OnAddInteraction(intr);
			}
		}
		void RemoveInteraction(Interaction intr)
		{
			if(OnRemoveInterection!=null)
			{
				OnRemoveInterection(intr);
			}
		}
	}

	/// <summary>
	/// Some action for tpc behaviour
	/// </summary>
	public abstract class TPCAbstractAction
	{
		/// <summary>
		/// Defaults to inputJump; each subclass sets its own type in its constructor.
		/// </summary>
		protected TPCActionTypes _actionType = TPCActionTypes.inputJump;

		public TPCActionTypes ActionType
		{
			get{return _actionType;}
		}
		/// <summary>
		/// The public entry point is not virtual, so subclasses change behaviour only through
		/// StartActionProtected, which does nothing here.
		/// </summary>
		public void StartAction(object parameter=null)
		{   
			StartActionProtected(parameter);
		}

		protected virtual void StartActionProtected(object parameter=null)
		{
		}
	}

	public class TPCActionAttack : TPCAbstractAction
	{
		/// <summary>
		/// none and startBlock share the value 0, so an attack built with the default type equals
		/// none. The others are stopBlock 4, toLeft 1, toRigth 2, toForward 3,
		/// startPreperingHeavyAttack 5, stopPreperingHeavyAttack 6 and kick 7.
		/// </summary>
		public enum AttackTypes{none=0,startBlock=0,stopBlock=0+4,toLeft=1,toRigth,toForward,startPreperingHeavyAttack=5,stopPreperingHeavyAttack,kick};
		public delegate void OnStartDelegate();
	
		private OnStartDelegate _onStart;
		private AttackTypes _attackType;
	
		public TPCActionAttack(OnStartDelegate onStart, AttackTypes type = AttackTypes.startBlock)
			{_onStart=onStart;_actionType = TPCActionTypes.attack;_attackType = type;}
		public AttackTypes AttackType
		{
			get{return _attackType;}
		}
		/// <summary>
		/// Ignores the parameter and runs the stored callback.
		/// </summary>
		protected override void StartActionProtected(object parameter = null)
		{
			_onStart();
		}
	}
	
	public class TPCActionMoveInput : TPCAbstractAction
	{
		private DataTPC _character;
	
		private float nextDodgeTime;
		public TPCActionMoveInput(DataTPC character)
			{_actionType = TPCActionTypes.move;_character = character;}
		public float ForwardAxis
		{
			get{return _character.MoveAxis.ForwardAxis;}
			set{_character.MoveAxis.ForwardAxis = value;}
		}
		public float TurnAxis
		{
			get{return _character.MoveAxis.TurnAxis;}
			set{_character.MoveAxis.TurnAxis = value;}
		}
		public float StrafeAxis
		{
			get{return _character.MoveAxis.StrafeAxis;}
			set{_character.MoveAxis.StrafeAxis = value;}
		}
		/// <summary>
		/// Resetting to none first makes the following dodge assignment a change, because
		/// CurrentAnimationType ignores repeats. That way a second dodge in the same direction
		/// still reaches the Animator. The reset also starts a 0.7 second cooldown.
		/// </summary>
		private void RestAnimNum()
		{
			if( _character.CurrentAnimationType!=TPC_Animator.AnimationType.none )
			{
				_character.CurrentAnimationType = TPC_Animator.AnimationType.none;
			}
			nextDodgeTime = Time.time + 0.7f;
		}
		/// <summary>
		/// Dodges are refused during the cooldown: after a dodge at time 5, none pass until 5.7.
		/// nextDodgeTime starts at 0, so the first dodge always passes.
		/// </summary>
		public void DodgeToRight()
		{
			if( nextDodgeTime>Time.time ){
				return;
			}
			RestAnimNum();
			_character.CurrentAnimationType = TPC_Animator.AnimationType.dodgeRight;
		}
		public void DodgeToLeft()
		{
			if( nextDodgeTime>Time.time ){
				return;
			}
			RestAnimNum();
			_character.CurrentAnimationType = TPC_Animator.AnimationType.dodgeLeft;
		}
		public void DodgeToBack()
		{
			if( nextDodgeTime>Time.time ){
				return;
			}
			RestAnimNum();
			_character.CurrentAnimationType = TPC_Animator.AnimationType.dodgeBack;
		}
		public void DodgeToForward()
		{
			if( nextDodgeTime>Time.time ){
				return;
			}
			RestAnimNum();
			_character.CurrentAnimationType = TPC_Animator.AnimationType.dodgeForward;
		}
	}

	public class TPCActionOnStartFloat : TPCAbstractAction
	{
		public delegate void OnStartDelegate(float value);

		private OnStartDelegate _onStart;
		
		public TPCActionOnStartFloat(OnStartDelegate onStart,TPCActionTypes type = TPCActionTypes.inputJump)
			{_onStart=onStart;_actionType = type;}

		protected override void StartActionProtected(object parameter = null)
		{
			// The parameter must be a boxed float; a null, or a boxed int or double, makes the
			// unboxing cast throw.
			_onStart((float)parameter);
		}
	}

	public class TPCActionOnStartUniversal : TPCAbstractAction
	{
		public delegate void OnStartDelegate();
	
		private OnStartDelegate _onStart;
	
		public TPCActionOnStartUniversal(OnStartDelegate onStart,TPCActionTypes type = TPCActionTypes.inputJump)
			{_onStart=onStart;_actionType = type;}

		protected override void StartActionProtected(object parameter = null)
		{
			_onStart();
		}
	}
}
