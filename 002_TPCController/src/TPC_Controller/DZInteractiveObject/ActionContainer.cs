/*
 * Registers itself with the TPCController on the given transform; its add and remove hooks do
 * nothing until a subclass overrides them.
 */
using UnityEngine;

namespace TPC_Controller.DZInteractiveObject
{
    public class ActionContainer : ITPCActionsHandler
    {
        public ActionContainer(Transform tpcController)
        {
            tpcController.GetComponent<TPCController>().AddHandler(this);
        }

        public virtual void AddTPCAction(TPCAbstractAction action)
        {
        }

        public virtual void RemoveTPCAction(TPCAbstractAction action)
        {
        }
    }
}
