/*
 * Describes a timed auto-move goal around a transform. The goal is either to reach the transform's
 * position facing a given forward direction, or to end up between a minimum and a maximum distance
 * from it. The values are only stored and read back, and BreakTime is an absolute deadline for
 * whatever drives the move.
 */
using UnityEngine;

namespace TPC_Controller
{
	public class AutoMoveTarget
	{
        public enum CompleteTypes{byDirectionAndPoint,byMaxAndMinDist};
        private CompleteTypes _type;

		private Transform _objTransform;
		
        private float _maxDist = 1f;
        private float _minDist = 0.5f;
		private Vector3 _endForward = Vector3.forward;
		private float _speed = 1f;
		private float _breakTime = 3f;
		private float _delayAfterComplited = 1f;

		public System.Action<bool> OnComplite;

		/// <summary>
		/// This constructor does not set _type, so it stays at the enum's first member,
		/// byDirectionAndPoint. maxTime becomes an absolute time: at Time.time 10 with the default
		/// 2, BreakTime is 12.
		/// </summary>
		public AutoMoveTarget(Transform objTrans,Vector3 endForward,float speed=0.5f,float maxTime=2f )
		{
            _objTransform = objTrans;
			this._endForward = endForward;
			_speed = speed;
			_breakTime = Time.time+maxTime;
		}

		public AutoMoveTarget(Transform objTrans,float maxDist,float minDist,float speed=0.5f,float maxTime=2f )
		{
            _type = CompleteTypes.byMaxAndMinDist;
            _objTransform = objTrans;
			_maxDist = maxDist;
			_minDist = minDist;
			_speed = speed;
			_breakTime = Time.time+maxTime;
		}

        public CompleteTypes Type
        {
            get{return _type;}
        }
        public float MaxDist
        {
            get{return _maxDist;}
        }
        public float MinDist
        {
            get{return _minDist;}
        }
		/// <summary>
		/// Reads the transform's current position on every call, so the goal follows the target if
		/// it moves.
		/// </summary>
		public Vector3 EndPoint
		{
			get{return _objTransform.position;}
		}
		public Vector3 EndForward
		{
			get{return _endForward;}
		}
		public float Speed
		{
			get{return _speed;}
		}
		public float BreakTime
		{
			get{return _breakTime;}
		}
		public float DelayAfterComplited
		{
			get{return _delayAfterComplited;}
		}
	}
}
