/*
 * Walks an AI character up to an InteractiveObject and starts a TakeInteraction of the requested
 * TakingTypes on it. Every 0.1 s, Update breaks the job when the object is gone or already in an
 * interaction. Otherwise it steers toward the object, then starts the first matching take offered.
 * Success shows on a later update, when the human holds the object through a HoldInteraction. A
 * hold whose taking type IsCompetitiv with the requested one breaks the job instead.
 */
using UnityEngine;
using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller.AI
{
    public class TakeObjectAIJob: AbstractAIJob
    {
        TakingTypes _takeType = TakingTypes.inRightHand;

        InteractiveObject _objectForTake;

        private float updateInterval = 0.1f;

        private float nextTimeUpdate = 0;

        public TakeObjectAIJob()
        {
        }

        public InteractiveObject ObjectForTake
        {
            get { return _objectForTake; }
            set { _objectForTake = value; }
        }

        public TakingTypes TakeType
        {
            get { return _takeType; }
            set { _takeType = value; }
        }

        public override void Update(float deltaTime)
        {
            if (_objectForTake == null)
            {
                Break();
                return;
            }
            if (Time.time < nextTimeUpdate)
                return;
            nextTimeUpdate = Time.time + updateInterval;

            // Any active interaction on the object, including one by another character, ends the
            // job.
            if (_objectForTake.ActiveInteractions.Length > 0)
            {
                Break();
                return;
            }


            if (_aiController.Human.Actions.Moving.Move != null)
            {
                Transform objTrans = _aiController.transform;
                Vector3 p = objTrans.InverseTransformPoint(_objectForTake.ObjTransform.position);

                // Beyond 0.5 units: forward is the local ahead part clamped to ±0.5, and turning
                // follows the sideways part. Within 0.5 units the job breaks, though the rest of
                // this update still runs.
                if (p.magnitude > 0.5f)
                {
                    _aiController.Human.Actions.Moving.Move.ForwardAxis = Mathf.Clamp(p.normalized.z, -0.5f, 0.5f);
                    _aiController.Human.Actions.Moving.Move.TurnAxis = p.normalized.x;
                }
                else
                {
                    Break();
                }
            }




            var posibleActions = _aiController.Human.GetPosibleInteractions(_objectForTake);
            foreach (var act in posibleActions)
            {
                // A take matches only if it targets this very object with the same TakingType.
                if (act is TakeInteraction && act.SubmessiveObject == _objectForTake && (act as TakeInteraction).TakingType == _takeType)
                {
                    act.Start();
                    return;
                }
            }
            // No take was started this time, so check whether an earlier one already succeeded.
            var active = _aiController.Human.ActiveInteractions;
            foreach (var act in active)
            {
                HoldInteraction holdInteraction = act as HoldInteraction;
                if (holdInteraction != null)
                {
                    if (holdInteraction.SubmessiveObject == _objectForTake)
                    {
                        Complite(true);
                        return;
                    }
                    if (holdInteraction.TakingType.IsCompetitiv(_takeType))
                    {
                        Break();
                        return;
                    }
                }
            }
        }

        public override void Complite (bool result)
		{
			base.Complite (result);
			if (_aiController.Human.Actions.Moving.Move != null) {
				_aiController.Human.Actions.Moving.Move.ForwardAxis = 0;
				_aiController.Human.Actions.Moving.Move.TurnAxis = 0;
				_aiController.Human.Actions.Moving.Move.StrafeAxis = 0;
			}
		}
    }
}
