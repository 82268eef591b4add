/*
 * Adds the UserControllerData that UserController passes to every handler it creates, so they all
 * share one transform and look target.
 */
using UnityEngine;
using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller
{
    public abstract class TPCActionUserHandlerAbstract: TPCActionHandlerAbstract
    {
        private UserControllerData _data;

        public TPCActionUserHandlerAbstract(TPCAbstractAction action, UserControllerData data)
            : base(action)
        {
            _data = data;
        }

        public UserControllerData Data
        {
            get { return _data; }
        }
    }
}
