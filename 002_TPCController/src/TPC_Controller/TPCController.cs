/*
 * Runs a character through a current ability state obtained from the AbilityInicializer in its
 * hierarchy, forwarding fixed updates and animator root motion to it. It relays the actions the
 * state adds or removes to every registered handler. It also keeps a list of available actions so
 * that handlers registered later receive the existing ones.
 */
using System.Collections.Generic;
using UnityEngine;
using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller
{
    public class TPCController: MonoBehaviour
    {
        TPCAbstractAbility _currentState;
        private List<ITPCActionsHandler> _handlers = new List<ITPCActionsHandler>();
        private List<TPCAbstractAction> _avalibleActions = new List<TPCAbstractAction>();

        /// <summary>
        /// Replays the already available actions so a handler added late sees the same set as
        /// earlier ones.
        /// </summary>
        public void AddHandler(ITPCActionsHandler handler)
        {
            _handlers.Add(handler);
            foreach (TPCAbstractAction action in _avalibleActions)
            {
                handler.AddTPCAction(action);
            }
        }

        public void RemoveHandler(ITPCActionsHandler handler)
        {
            _handlers.Remove(handler);
        }

        /// <summary>
        /// Lets callers force setup before Unity calls Awake; the null guard in Awake makes a
        /// second call do nothing.
        /// </summary>
        public void Init()
        {
            Awake();
        }

        private void Awake()
        {
            if (_currentState != null)
            {
                return;
            }
            // Requires an AbilityInicializer on this object or a child.
            SwitchState(GetComponentInChildren<AbilityInicializer>().Init(transform));
        }

        private void SwitchState(TPCAbstractAbility newState)
        {
            _currentState = newState;
            // The delegates are wired before OnStart, so actions added during OnStart still reach
            // handlers and the list.
            _currentState.OnActionAddedDelegate = AddTPCAction;
            _currentState.OnActionRemovedDelegate = RemoveTPCAction;
            _currentState.OnStart();
        }

        private void AddTPCAction(TPCAbstractAction action)
        {
            foreach (ITPCActionsHandler handler in _handlers)
            {
                handler.AddTPCAction(action);
            }
            _avalibleActions.Add(action);
        }

        private void RemoveTPCAction(TPCAbstractAction action)
        {
            foreach (ITPCActionsHandler handler in _handlers)
            {
                handler.RemoveTPCAction(action);
            }
            _avalibleActions.Remove(action);
        }

        private void FixedUpdate()
        {
            _currentState.OnFixedUpdate(Time.fixedDeltaTime);
        }

        private void OnAnimatorMove()
        {
            // Passes the fixed step length, not the frame delta, to root-motion handling.
            _currentState.OnAnimatorMove(Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Static damage and block events shared by the whole program; any code may subscribe or raise
    /// them.
    /// </summary>
    public class TPCGlobalEventSystem
    {
        public static System.Action<DamageParameters, DZInteractiveObject.InteractiveObject> OnDamage;
        public static System.Action<DamageParameters, DZInteractiveObject.InteractiveObject> OnBlock;
    }
}
