/*
 * Ties this component to an InteractiveObject so that destroying the component calls Destroy on
 * that object; SetInteractiveObject must run before destruction.
 */
using TPC_Controller.DZInteractiveObject;
using UnityEngine;

namespace TPC_Controller
{
    public class HitBox:MonoBehaviour
    {
        private TPC_Controller.DZInteractiveObject.InteractiveObject _interObject;
    
        void OnDestroy()
        {
            _interObject.Destroy();
        }

        public void SetInteractiveObject(TPC_Controller.DZInteractiveObject.InteractiveObject interObject)
        {
            _interObject = interObject;
        }
    }
}
