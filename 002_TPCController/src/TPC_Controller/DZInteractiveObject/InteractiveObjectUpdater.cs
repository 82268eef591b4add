/*
 * Ticks every registered interactive object on each physics step, passing the fixed time step.
 */
using UnityEngine;


namespace TPC_Controller.DZInteractiveObject
{
    public class InteractiveObjectUpdater : MonoBehaviour
    {
        private void FixedUpdate()
        {
            foreach (var intrObj in Initializer._allObjects)
            {
                intrObj.Update(Time.fixedDeltaTime);
            }
        }
    }

}
