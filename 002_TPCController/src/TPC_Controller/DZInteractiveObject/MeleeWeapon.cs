/*
 * Carries melee stats for a takeable object (reach, power, push, timings, block angle and block
 * power), set in the constructor and read through getters. It shows the object's trail only while
 * an attack interaction is active. The interaction overrides keep a list of active
 * AttackInteraction instances alongside the base tracking. Update sets the trail time to 0.2 while
 * that list is non-empty and to 0 otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TPC_Controller.DZInteractiveObject
{
    public class MeleeWeapon : TakebleObject
    {
        /// <summary>
        /// The constructor overwrites each of these initializers.
        /// </summary>
        private float _attackDistance = 1.5f;
        private float _attackPower = 1f;
        private float _pushPower;
        private float _attackDuration = 1f;
        private float _damageDelay = 0.3f;
        private float _blockAngle = 30f;
        private float _maxBlockPower = 1f;
        /// <summary>
        /// Starts at 0; the setter keeps it non-negative.
        /// </summary>
        private float _currentBlockPower;

        private float _trailOffDelay;
        private float _trailOnDelay;
        private TrailRenderer _trailRender;
        private List<Interaction> _attacksActive = new List<Interaction>();
        
        /// <summary>
        /// The trail is looked up among the object's children only when a transform is given;
        /// without one, TrailRender stays null and Update skips the trail.
        /// </summary>
        public MeleeWeapon(float attackDistance, float attackPower,
            float attackDuration,
            float damageDelay,
            float blockAngle,
            float blockPower,
            Transform takebleObjectTransform, float pushPower = 0f) 
            : base (takebleObjectTransform)
        {
            _attackDistance = attackDistance;
            _attackPower = attackPower;
            _attackDuration = attackDuration;
            _damageDelay = damageDelay;
            _pushPower = pushPower;

            _blockAngle = blockAngle;
            _maxBlockPower = blockPower;

            if (takebleObjectTransform != null)
            {
                _trailRender= takebleObjectTransform.GetComponentInChildren<TrailRenderer>();
            }
        }

        public float AttackDistance
        {
            get
            {
                return _attackDistance;
            }
        }

        public float AttackPower {
            get
            {
                return _attackPower;
            }
        }

        public float PushPower
        {
            get
            {
                return _pushPower;
            }
        }

        public float AttackDuration {
            get
            {
                return _attackDuration;
            }
        }

        public float DamageDelay {
            get
            {
                return _damageDelay;
            }
        }

        public float BlockAngle {
            get
            {
                return _blockAngle;
            }
        }

        public float MaxBlockPower
        {
            get
            {
                return _maxBlockPower;
            }
        }

        /// <summary>
        /// Negative values clamp to 0; nothing caps the value at MaxBlockPower.
        /// </summary>
        public float CurrentBlockPower {
            get
            {
                return _currentBlockPower;
            }
            set
            {
                _currentBlockPower = value;
                if (_currentBlockPower<0)
                {
                    _currentBlockPower = 0;
                }
            }
        }

        public TrailRenderer TrailRender
        {
            get
            {
                return _trailRender;
            }
            set
            {
                _trailRender = value;
            }
        }

        public override void AddActiveInteraction(Interaction interaction)
        {
            base.AddActiveInteraction(interaction);
            // Only attack interactions are tracked here; removing one that was never added leaves
            // the list unchanged.
            if (interaction is AttackInteraction)
            {
                _attacksActive.Add(interaction);
            }
        }

        public override void RemoveActiveInteraction(Interaction interaction)
        {
            base.RemoveActiveInteraction(interaction);
            if (interaction is AttackInteraction) {
                _attacksActive.Remove(interaction);
            }
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            if (_trailRender == null)
            {
                return;
            }

            if (_attacksActive.Count>0){
                // A trail time of 0 gives the trail no length.
                _trailRender.time = 0.2f;
            }
            else
            {
                _trailRender.time = 0f;
            }
        }
    }
}
