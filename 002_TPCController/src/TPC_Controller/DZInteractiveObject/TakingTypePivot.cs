/*
 * Marks a transform as a Human's attachment point for one taking type; the Human collects these
 * when it is built.
 */
using UnityEngine;

namespace TPC_Controller.DZInteractiveObject
{
    public class TakingTypePivot : MonoBehaviour
    {
        [SerializeField]
        private TakingTypes _takeType = TakingTypes.inRightHand;

        public TakingTypes TakeType
        {
            get { return _takeType; }
        }
    }
}
