/*
 * Runs a character's player input handlers each frame. AddTPCAction makes a handler only for move
 * and inputJump actions and ignores other types. Handlers are kept in a dictionary keyed by action
 * type and copied to the array that Update loops over. While enabled, the component is registered
 * with the TPCController on the same GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TPC_Controller.DZInteractiveObject;
using TPC_Controller.UI;
using Random = UnityEngine.Random;

namespace TPC_Controller
{
    public class UserController : MonoBehaviour , ITPCActionsHandler
    {
        private UserControllerData _data;
        private TPCActionHandlerAbstract[] _handlers;
        private Dictionary<TPCActionTypes, TPCActionHandlerAbstract> _actionHandlers = new Dictionary<TPCActionTypes, TPCActionHandlerAbstract>();

        public Transform LookTarget
        {
            get { return _data.LookTarget; }
            set { _data.LookTarget = value; }
        }

        public void AddTPCAction(TPCAbstractAction action)
        {
            TPCActionUserHandlerAbstract handler = null;

            switch (action.ActionType)
            {
                case TPCActionTypes.move:
                    handler = new TPCActionHandlerMove(action, _data);
                    break;
                case TPCActionTypes.inputJump:
                    handler = new TPCActionHandlerButtonDown(action, _data, "Jump");
                    break;
            }

            if (handler != null)
            {
                // Dictionary.Add throws if this action type already has a handler. The array is
                // rebuilt after every change.
                _actionHandlers.Add(action.ActionType, handler);
                _handlers = new TPCActionHandlerAbstract[_actionHandlers.Count];
                _actionHandlers.Values.CopyTo(_handlers, 0);
            }
        }

        public void RemoveTPCAction(TPCAbstractAction action)
        {
            TPCActionHandlerAbstract handler;
            // Removal matches by action type, not by action instance, and calls Break so the
            // handler can reset its state.
            if (_actionHandlers.TryGetValue(action.ActionType, out handler))
            {
                _actionHandlers.Remove(handler.Action.ActionType);
                handler.Break();
                _handlers = new TPCActionHandlerAbstract[_actionHandlers.Count];
                _actionHandlers.Values.CopyTo(_handlers, 0);
            }
        }

        void Awake()
        {
            if (_handlers == null)
                _handlers = new TPCActionHandlerAbstract[0];
            // The shared data is created here. Unity runs Awake before OnEnable, so it exists when
            // the component registers with TPCController.
            _data = new UserControllerData(transform);
            gameObject.AddComponent<TPC_Controller.TPCStaticActionListner>();
        }

        void OnEnable()
        {
            GetComponent<TPCController>().AddHandler(this);
        }

        void OnDisable()
        {
            GetComponent<TPCController>().RemoveHandler(this);
        }

        void Update()
        {
            foreach (var h in _handlers)
            {
                h.Update(Time.deltaTime);
            }

        }
        
    }
}
