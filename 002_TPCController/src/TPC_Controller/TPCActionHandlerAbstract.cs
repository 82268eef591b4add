/*
 * Base for per-frame handlers bound to one TPCAbstractAction. The default Update starts the action
 * with a null argument on every call. Break is an empty hook that UserController calls when
 * removing the handler.
 */
using System;
using UnityEngine;
using TPC_Controller.DZInteractiveObject;
using TPC_Controller.UI;

namespace TPC_Controller
{
    public abstract class TPCActionHandlerAbstract
    {
        private TPCAbstractAction _action;

        public TPCActionHandlerAbstract (TPCAbstractAction action)
	    {
            _action = action;
	    }       

        public TPCAbstractAction Action
        {
            get { return _action; }
        }

        public virtual void Update(float deltaTime)
        {
            Action.StartAction(null);
        }

        public virtual void Break()
        {
        }
    }
}
