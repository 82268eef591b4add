/*
 * Steers an AI character along a nav path to Point and completes with true once the remaining nav
 * distance drops below 1. Start builds the PathFinderHelper with noDistWhenNoPath and no forced
 * end point. So when no nav path is found, DistByNav stays 0 and the job completes at that update.
 * Update turns the nav direction into local space and sets the turn, strafe and forward axes on
 * the Move action; Complite zeroes them.
 */
using UnityEngine.AI;
using UnityEngine;
using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller.AI
{
    public class MoveToPointAIJob: AbstractAIJob
    {
        Vector3 _point;
        PathFinderHelper _pathFinder;

        private float _speed = 1;

        private float updateInterval = 0.1f;

        private float nextTimeUpdate = 0;

		public MoveToPointAIJob()
		{
        }

        public Vector3 Point
        {
            get { return _point; }
            set { _point = value; }
        }

        public override void Update(float deltaTime)
        {
            if (Time.time < nextTimeUpdate)
                return;

            Vector3 d = _pathFinder.GetNavMoveDirectionToPoint(Point);

            d = _aiController.transform.InverseTransformVector(d);
            if (_pathFinder.DistByNav < 1 )
            {
                Complite(true);
                return;
            }
            if (_aiController.Human.Actions.Moving.Move != null)
            {
                // Target ahead: turn and strafe by the sideways part, and move forward by the
                // ahead part times 0.5, or 0.8 past 15 units. For example, direction (0.6, 0, 0.8)
                // at 20 units gives ForwardAxis 0.64.
                if (d.z > 0)
                {
                    _aiController.Human.Actions.Moving.Move.TurnAxis = d.normalized.x;
                    _aiController.Human.Actions.Moving.Move.StrafeAxis = d.normalized.x ;
                    float forvardAxis = 0.5f;
                    if (_pathFinder.DistByNav > 15)
                    {
                        forvardAxis = 0.8f;
                    }
                    _aiController.Human.Actions.Moving.Move.ForwardAxis = d.normalized.z * forvardAxis;
                }
                else
                {
                    _aiController.Human.Actions.Moving.Move.ForwardAxis = 0;
                    _aiController.Human.Actions.Moving.Move.StrafeAxis = 0;
                    if (d.x > 0)
                    {
                        _aiController.Human.Actions.Moving.Move.TurnAxis = 1;
                    }
                    else
                    {
                        _aiController.Human.Actions.Moving.Move.TurnAxis = -1;
                    }
                }
            }
        }

        public override void Start(AIController aiController)
        {
            base.Start(aiController);
            _pathFinder = new PathFinderHelper(_aiController.transform, true);
            _pathFinder.ForceAddEndPoint = false;
            // First steering happens 0.1 s after Start.
            nextTimeUpdate = Time.time + updateInterval;
        }

        public override void Complite(bool result)
        {
            base.Complite(result);
            if (_aiController.Human.Actions.Moving.Move != null)
            {
                _aiController.Human.Actions.Moving.Move.ForwardAxis = 0;
                _aiController.Human.Actions.Moving.Move.TurnAxis = 0;
                _aiController.Human.Actions.Moving.Move.StrafeAxis = 0;
            }
        }
    }
}
