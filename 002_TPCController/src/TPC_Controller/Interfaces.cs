/*
 * Declares two contracts: adding and removing controller actions, and receiving damage described
 * by DamageParameters.
 */
using UnityEngine;

namespace TPC_Controller
{
     public  interface ITPCActionsHandler
    {
        void AddTPCAction(TPCAbstractAction action);
        void RemoveTPCAction(TPCAbstractAction action);
    }
    
    public interface IDamagebleItem
    {
        void Damage(DamageParameters damag);
    }
}
