/*
 * Holds the player transform and the look target shared by input handlers. Setting LookTarget
 * keeps one TPCMoveBlock in the human's MoveBlockes. A new target replaces the old block with one
 * built with 1.2f. Setting the same target keeps the existing block, and setting null leaves none.
 */
using System.Collections.Generic;
using UnityEngine;
using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller
{
    public class UserControllerData
    {
        private Transform _transform;
        private Transform _lookTarget;

        private TPCMoveBlock _blockMoveForLookTarget;

        public UserControllerData(Transform transform)
        {
            _transform = transform;
        }

        public Transform LookTarget
        {
            get { return _lookTarget; }
            set {
                Human human = InteractiveObject.Get(TPC_Transform) as Human;
                if (value!= _lookTarget && _blockMoveForLookTarget != null)
                {
                    human.MoveBlockes.Remove(_blockMoveForLookTarget);
                    _blockMoveForLookTarget = null;
                }
                _lookTarget = value;
                if (_blockMoveForLookTarget == null && _lookTarget != null)
                {
                    _blockMoveForLookTarget = new TPCMoveBlock(_lookTarget, 1.2f, human);
                    human.MoveBlockes.Add(_blockMoveForLookTarget);
                }
                
            }
        }

        public Transform TPC_Transform
        {
            get { return _transform; }
        }
    }
}
