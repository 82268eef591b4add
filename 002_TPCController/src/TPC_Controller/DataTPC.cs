/*
 * Builds and holds the physics and animation state of one character, and pushes state changes into
 * its Animator. The constructor adds a rigidbody and a frictionless capsule collider, and creates
 * the Human interaction object that is handed to the HitBox on the same object. Setting the
 * animation type, hold type or movement axes writes the matching Animator parameters at once. When
 * the ground flag flips, it picks a landing or falling animation. MoveInterface wraps the four
 * movement axes, clamps them and sends them to the Animator.
 */
using UnityEngine;

namespace TPC_Controller
{
	using DZInteractiveObject;
	using TPC_Animator;

	public class DataTPC
	{
		public enum RagdollState{standable, grouped, dead};
        
        private Transform _transform;
        private Animator _animator;
        private Rigidbody _rigidbody;
        private MoveInterface _moveAxis;
        private CapsuleCollider _capsuleCollider;

        private Transform _rightHandItem = null;

        private Transform _connectedToOtherBody = null;

        private AnimationType _currentAnimationType;
        private int _holdAnimationType = 0;
        private RagdollState _currentRagdollState = RagdollState.standable;
        private bool _footsOnGround = true;
        private Vector3 _targetVelocity = Vector3.zero;

        private Vector3 _localConnectedPosition = Vector3.zero;
        private Vector3 _localConnectedForward = Vector3.forward;
        private Vector3 _localConnectedUp = Vector3.up;

        private Human _humanInteractiveObject;

        public AutoMoveTarget autoMoveTarget = null;
        private AbilitysActivatorsData _abilityActivData;

        /// <summary>
        /// Expects the transform to carry a HitBox and an Animator. The Human is created first so
        /// that the HitBox can be given it. The two animation hashes are static, and -1 marks them
        /// as not yet computed, so only the first instance computes them.
        /// </summary>
        public DataTPC(Transform transform)
        {
            if( _hashAnimNum<0 )
            	_hashAnimNum = Animator.StringToHash("AnimationNum");
            if( _hashAnimExtNum<0 )
            	_hashAnimExtNum = Animator.StringToHash("AnimationNumStable");

            _abilityActivData = new AbilitysActivatorsData();
            _transform = transform;

			_humanInteractiveObject = new Human(this,_transform);
			_transform.GetComponent<HitBox>().SetInteractiveObject(_humanInteractiveObject);

            _animator = transform.GetComponent<Animator>();
            _moveAxis = new MoveInterface(_animator);

			// Gravity is off on the added body, so no built-in gravity acts on it. Rotation is
			// frozen so that collisions cannot tip the character over.
			_rigidbody = transform.gameObject.AddComponent<Rigidbody>();
            _rigidbody.useGravity = false;
            _rigidbody.mass = 70.0f;
            _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;

            // With its center one unit up and a height of 1, the capsule spans from 0.5 to 1.5
            // units above the pivot. Zero friction lets the body slide along surfaces without
            // friction holding it.
            _capsuleCollider = transform.gameObject.AddComponent<CapsuleCollider>();
            _capsuleCollider.center = Vector3.up;
            _capsuleCollider.radius = 0.3f;
            _capsuleCollider.height = 1f;
            _capsuleCollider.material = new PhysicMaterial();
            _capsuleCollider.material.dynamicFriction = 0f;
            _capsuleCollider.material.staticFriction = 0f;

			// Root motion is turned off, so the animations do not move the transform themselves.
			AnimatorTPC.applyRootMotion = false;
        }

        #region Simple Get/Set
        public Transform TransformTPC
        {
            get{return _transform;}
        }
        public Rigidbody RigidbodyTPC
        {
            get{return _rigidbody;}
        }
        public Animator AnimatorTPC
        {
            get{return _animator;}
        }
        public MoveInterface MoveAxis
        {
            get{return _moveAxis;}
        }
        public bool isFootsOnGround
        {
            get{return _footsOnGround;}
            // Acts only when the value flips. Landing switches to the hard landing animation
            // unless a climb is playing. Leaving the ground switches to falling unless a jump
            // animation is already playing, so a jump is not overridden.
            set{if(_footsOnGround!=value)
                {
                    if(value)
                    {
                        if( CurrentAnimationType!=AnimationType.climbingHumanUpFromStay && CurrentAnimationType!=AnimationType.climbingHumanUp )
                        {
                            CurrentAnimationType = AnimationType.landingIdleHard;
                        }
                    }
                    else
                    {
                        if( CurrentAnimationType!=AnimationType.jumpIdle &&
                            CurrentAnimationType!=AnimationType.jumpRunLU &&
                            CurrentAnimationType!=AnimationType.jumpRunRU
                            )//was changing animation to falling animation
                        {
                            CurrentAnimationType = AnimationType.falling;
                        }
                    }
                }
                _footsOnGround=value;
            }
        }
        public Vector3 TargetVelocity
        {
            get{return _targetVelocity;}
            set{_targetVelocity=value;}
        }
        
        public Transform RightHandItem
        {
            get{return _rightHandItem;}
            set{_rightHandItem=value;}
        }
        
        public Transform ConnectedToOtherBody
        {
            get{return _connectedToOtherBody;}
            set{_connectedToOtherBody=value;}
        }
        
        public Vector3 LocalConnectedPosition
        {
            get{return _localConnectedPosition;}
            set{_localConnectedPosition=value;}
        }
        public Vector3 LocalConnectedForward
        {
            get{return _localConnectedForward;}
            set{_localConnectedForward=value;}
        }
        public Vector3 LocalConnectedUp
        {
            get{return _localConnectedUp;}
            set{_localConnectedUp=value;}
        }
        
        static int _hashAnimNum = -1;
        static int _hashAnimExtNum = -1;
        public AnimationType CurrentAnimationType
        {
            get{return _currentAnimationType;}
            // Writes only on a change, so assigning the same type twice sends nothing to the
            // Animator; a caller that needs a retrigger must set another type first. Without an
            // Animator, the new value is not stored either. The same number goes to both the
            // AnimationNum and AnimationNumStable parameters.
            set{if(_currentAnimationType!=value)
                {
                    if(AnimatorTPC==null){
                        return;
                    }

                    _currentAnimationType = value;
                    AnimatorTPC.SetInteger(_hashAnimNum, (int)_currentAnimationType);
                    AnimatorTPC.SetInteger(_hashAnimExtNum, (int)_currentAnimationType);
                }
            }
        }
        public int HoldAnimationType
        {
            get{return _holdAnimationType;}
            // Unlike the animation type, this writes the HoldAnimation parameter on every
            // assignment and looks it up by name each time.
            set{
                _holdAnimationType=value;
                AnimatorTPC.SetInteger("HoldAnimation", _holdAnimationType);
            }
        }
        
        public RagdollState CurrentRagdollState
        {
            get{return _currentRagdollState;}
            set{_currentRagdollState=value;}
        }

        public Human HumanInteractiveObject
        {
            get{return _humanInteractiveObject;}
        }
		public AbilitysActivatorsData AbilityActivData
		{
			get{return _abilityActivData;}
		}
		#endregion
		private void InitAnimatorBehaviours()
		{
		}
	}
	/// <summary>
	/// Keeps the last value of each movement axis and mirrors it into the Animator float of the
	/// same name.
	/// </summary>
	public class MoveInterface
	{
		static int _hashForward = 0;
		static int _hashTurn;
		static int _hashStrafe;
		static int _hashVertical;
		
		private float _forwardAxis;
		private float _turnAxis;
		private float _strafeAxis;
		private float _verticalAxis;
		
		private Animator _animator;

		/// <summary>
		/// The hashes are static but are recomputed by every constructor; they come from fixed
		/// names, so each instance gets the same values.
		/// </summary>
		public MoveInterface(Animator animator)
		{
			_animator = animator;
			_hashForward = Animator.StringToHash("Forward");
			_hashTurn = Animator.StringToHash("Turn");
			_hashStrafe = Animator.StringToHash("Strafe");
			_hashVertical = Animator.StringToHash("Vertical");
		}
		
		public float ForwardAxis{
			get{return _forwardAxis;}
			set{
				// Input outside the range is clamped before it is stored and sent: 1.5 becomes 1
				// and -3 becomes -1, and the getter returns the clamped value.
				_forwardAxis = Mathf.Clamp(value,-1f,1f);
				_animator.SetFloat(_hashForward, _forwardAxis);
			}
		}

		public float TurnAxis{
			get{return _turnAxis;}
			set{
				_turnAxis = Mathf.Clamp(value,-1f,1f);
				_animator.SetFloat(_hashTurn, _turnAxis);
			}
		}

		public float StrafeAxis{
			get{return _strafeAxis;}
			set{
				_strafeAxis = Mathf.Clamp(value,-1f,1f);
				_animator.SetFloat(_hashStrafe, _strafeAxis);
			}
		}
		public float VerticalAxis{
			get{return _verticalAxis;}
			set{
				_verticalAxis = Mathf.Clamp(value,-1f,1f);
				_animator.SetFloat(_hashVertical, _verticalAxis);
			}
		}
	}
}
