/*
 * Starts a Human taking a takeble object by checking the master's active interactions in order.
 * Another take interaction makes this one break itself. A hold on the same object passes straight
 * to the object's StartTakeInteraction. Otherwise it sets an auto-move target toward the object
 * and starts taking only when that move reports success.
 */
using UnityEngine;

namespace TPC_Controller.DZInteractiveObject
{
	public class TakeInteraction : Interaction
    {
        private DataTPC _masterData;
        private TakingTypes _takingType = TakingTypes.inRightHand;
        private Transform _pivotHumanHand;
        private Transform _pivotTakeble;
        private Transform _transformTakingObject;
        private Vector3 _pivotTakebleDefPos;
        private Vector3 _pivotTakebleDefAng;

        public TakeInteraction(DataTPC masterData, TakingTypes takingType, Human masterObject, TakebleObject submessiveObject) : base(masterObject, submessiveObject)
        {
            _takingType = takingType;
            _masterData = masterData;
        }

        public TakingTypes TakingType
        {
            get { return _takingType; }
        }

        protected override void VirtualStart()
        {
            foreach (Interaction intr in MasterObject.ActiveInteractions)
            {
                if (intr is TakeInteraction && intr != this)
                {
                    Break();
                    return;
                }
                if (intr is HoldInteraction && intr.SubmessiveObject == SubmessiveObject)
                {
                    (SubmessiveObject as TakebleObject).StartTakeInteraction(MasterObject as Human, _takingType);
                    return;
                }
            }
            // Both positions are projected onto the plane of the character's up axis, so height
            // differences do not count. Example: a target 4 units away horizontally gives 2 + 4 /
            // 2 = 4 as the last auto-move argument.
            Vector3 targetPos = SubmessiveObject.ObjTransform.position;
            targetPos = Vector3.ProjectOnPlane(targetPos, _masterData.TransformTPC.up);
            Vector3 toTarget = targetPos - Vector3.ProjectOnPlane(_masterData.TransformTPC.position, _masterData.TransformTPC.up);
            _masterData.autoMoveTarget = new AutoMoveTarget(SubmessiveObject.ObjTransform, 0.8f, 0.2f, 1, 2 + toTarget.magnitude / 2f);
            _masterData.autoMoveTarget.OnComplite += AutoMoveCompeted;
        }

        /// <summary>
        /// A false result breaks this interaction instead of starting the take.
        /// </summary>
        private void AutoMoveCompeted(bool result)
        {
            if (!result)
            {
                Break();
                return;
            }
            (SubmessiveObject as TakebleObject).StartTakeInteraction(MasterObject as Human, _takingType);
        }
    }
}
