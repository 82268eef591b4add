/*
 * Climbs the character onto a ledge straight from walking, with priority 15 while the animation
 * type is `climbingHumanUp`. `Start` snaps the character to the stored connection point, orients
 * it and resets the timer. Unlike the hanging variant, it leaves the animation type unchanged.
 * Root motion drives the first 0.8 units of timer. After that `FixedUpdate` moves toward a point 1
 * unit against gravity and 0.7 forward until the timer passes 1.2, then clears the connection.
 */
using UnityEngine;

namespace TPC_Controller
{
    public class TPCAbilityClimbingOnCornerFromWalk : TPCAbstractAbility
    {
        Vector3 _uppingEndPosition = Vector3.zero;
        float _upingTime = 1.2f;
        float _upingTimeByAnimatorMove = 0.8f;
        /// <summary>
        /// Infinity means idle, so both update paths skip until `StartUpOnCorner` runs.
        /// </summary>
        float _currentTimer = float.PositiveInfinity;

        public TPCAbilityClimbingOnCornerFromWalk(DataTPC data)
            : base(data)
        {

        }

        public override int Codition()
        {
            if (_tpcData.CurrentAnimationType == TPC_Animator.AnimationType.climbingHumanUp)
            {
                return 15;
            }
            // Drops the connection unless a hanging-climb animation is playing, so that this
            // ability does not cancel the connection the hanging variant is still using.
            if (_tpcData.CurrentAnimationType != TPC_Animator.AnimationType.climbingHumanStay && _tpcData.CurrentAnimationType != TPC_Animator.AnimationType.climbingHumanUpFromStay)
            {
                _tpcData.ConnectedToOtherBody = null;
            }
            return 0;
        }

        protected override void Start()
        {
            _tpcData.TransformTPC.position = _tpcData.ConnectedToOtherBody.TransformPoint(_tpcData.LocalConnectedPosition);
            // End point is lower and closer than in the hanging climb. With gravity straight down
            // it is the connection point plus (0,1,0) plus 0.7 forward.
            _uppingEndPosition = _tpcData.ConnectedToOtherBody.TransformPoint(_tpcData.LocalConnectedPosition) - GlobalGravity.GetGravity(_tpcData.TransformTPC.position).normalized * 1f + _tpcData.TransformTPC.forward * 0.7f;
            _tpcData.TransformTPC.LookAt(_tpcData.TransformTPC.position + _tpcData.ConnectedToOtherBody.TransformVector(_tpcData.LocalConnectedForward), _tpcData.ConnectedToOtherBody.TransformVector(_tpcData.LocalConnectedUp));

            _tpcData.RigidbodyTPC.velocity = Vector3.zero;
            _currentTimer = Mathf.Infinity;
            StartUpOnCorner();
        }
        protected override void FixedUpdate(float deltaTime)
        {
            _tpcData.RigidbodyTPC.velocity = Vector3.zero;
            // Active only for timer values between 0.8 and 1.2; the animator phase advances the
            // timer up to 0.8.
            if (_currentTimer > _upingTime || _currentTimer < _upingTimeByAnimatorMove) return;
            _currentTimer += deltaTime;
            _tpcData.TransformTPC.position = Vector3.MoveTowards(_tpcData.TransformTPC.position, _uppingEndPosition, deltaTime * 2f);
            if (_currentTimer > _upingTime)
            {
                _tpcData.ConnectedToOtherBody = null;
            }
        }

        protected override void Exit()
        {
            base.Exit();
            _tpcData.ConnectedToOtherBody = null;
        }

        protected override void AnimatorMove(float deltaTime)
        {
            // Root motion moves the character until the timer exceeds 0.8.
            if (_currentTimer > _upingTimeByAnimatorMove) return;
            _currentTimer += deltaTime;
            Vector3 newAMove = _tpcData.AnimatorTPC.deltaPosition;
            _tpcData.TransformTPC.position += newAMove;
        }

        private void StartUpOnCorner()
        {
            _currentTimer = 0;
        }
    }
}
