/*
 * Calls Destroy on its assigned interactive object when this Unity object is destroyed; IntrObject
 * must be set beforehand.
 */
using UnityEngine;

namespace TPC_Controller.DZInteractiveObject
{
    public class InteractiveObjectDestroyer : MonoBehaviour
    {

        private InteractiveObject _intrObject;

        public InteractiveObject IntrObject
        {
            get { return _intrObject; }
            set { _intrObject = value; }
        }

        private void OnDestroy()
        {
            _intrObject.Destroy();
        }
    }
}
