/*
 * Turns joystick input into axes and dodges on a TPCActionMoveInput, in a mode chosen each frame
 * by whether the shared data has a LookTarget. Without one, the vertical axis drives forward
 * speed, slowed near walls. The character then turns toward the camera's facing while moving or
 * during a short auto-turn window. With one, the stick fires dodges or a kick, and the character
 * stands still facing the target. The target is dropped when the line to it is blocked or shortly
 * after a long back-dodge. Axis values are cached, so the action is written only on change.
 */
using System.Collections.Generic;
using UnityEngine;
using TPC_Controller.DZInteractiveObject;
using TPC_Controller.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace TPC_Controller
{
    public class TPCActionHandlerMove : TPCActionUserHandlerAbstract
    {
        private TPCActionMoveInput _actionMoveInput;
        private Human _human;

        private const string _verticalInput = "Vertical";

        /// <summary>
        /// NegativeInfinity marks an unset value, so the first comparison always differs and the
        /// first real reading gets written.
        /// </summary>
        private float _verticalValue = float.NegativeInfinity;

        /// <summary>
        /// Set in look mode so the next free-moving frame clears the cached axes and writes them
        /// afresh.
        /// </summary>
        private bool _needInit = true;

        private const string _inputHorizontal = "Horizontal";

        private float _valueTurn = float.NegativeInfinity;
        private float _valueStrafe = float.NegativeInfinity;

        /// <summary>
        /// Together 5.8 units: a back-dodge from a target farther than this schedules the look
        /// target to be cleared.
        /// </summary>
        private const float _prefDistForLookMode = 1.8f;
        private const float _extraDistForLookMode = 4f;

        /// <summary>
        /// Time after which look mode drops its target; 0 means nothing is scheduled.
        /// </summary>
        private float timeStampForClearLookTarget = 0;

        /// <summary>
        /// Seconds left in which turning follows the camera without forward input; horizontal input
        /// or a wall close ahead resets it to 1.
        /// </summary>
        private float _timeToAutoTurn = 0;

        const string analyticMove = "Fight_Joystick_Move";
        const string analyticDobgeL = "Fight_Joystick_Dodge_L";
        const string analyticDobgeR = "Fight_Joystick_Dodge_R";
        const string analyticDobgeF = "Fight_Joystick_Dodge_F";
        const string analyticDobgeB = "Fight_Joystick_Dodge_B";

        public TPCActionHandlerMove(TPCAbstractAction action, UserControllerData data)
            : base(action, data)
        {
            _actionMoveInput = action as TPCActionMoveInput;
            _human = InteractiveObject.Get(Data.TPC_Transform) as Human;
        }

        public override void Update(float deltaTime)
        {
            // Kick availability is cleared every frame. Only LookMoving sets it again, when the
            // target is within 3 units and a kick action exists.
            KickActivator.IsAvalible = false;
            if (Data.LookTarget == null)
            {
                if (_needInit)
                    InitAxis();
                FreeMovingUpdate(deltaTime);
                // Leaving look mode cancels any pending target clear.
                if (timeStampForClearLookTarget > 0)
                    timeStampForClearLookTarget = 0;
            }
            else
            {
                _needInit = true;
                LookMoving(deltaTime);
                if ( timeStampForClearLookTarget > 0 &&  timeStampForClearLookTarget < Time.time)
                {
                    Data.LookTarget = null;
                    timeStampForClearLookTarget = 0;
                }
            }
        }

        public override void Break()
        {
            KickActivator.IsAvalible = false;
        }

        void InitAxis()
        {
            _verticalValue = float.NegativeInfinity;
            _valueStrafe = float.NegativeInfinity;
            _valueTurn = float.NegativeInfinity;
        }

        void FreeMovingUpdate(float deltaTime)
        {
            ForvardInputHandler();
            TurnInputHandler(deltaTime);

        }

        void LookMoving(float deltaTime)
        {
            Vector2 dir = new Vector2(CrossPlatformInputManager.GetAxis(_inputHorizontal), CrossPlatformInputManager.GetAxis(_verticalInput));

            Vector3 p = Data.TPC_Transform.InverseTransformPoint(Data.LookTarget.position);
            
            if (p.magnitude <= 3f && _human.Actions.Attacks.AttackKick != null)
                KickActivator.IsAvalible = true;

            // Each direction needs its stick component past 0.3 and an angle within 45 degrees of
            // its axis.
            if (dir.y > 0.3f && Vector2.Angle(dir, Vector2.up) <= 45)
            {
                // Forward stick dodges forward when the target is over 1.5 units away. Closer, it
                // kicks only when KickActivator's unclamped stick y goes past 1.5.
                if (p.magnitude > 1.5f)
                {
                    _actionMoveInput.DodgeToForward();
                    SendAnalytic(analyticDobgeF);
                }
                else if (_human.Actions.Attacks.AttackKick != null)
                {
                    if (KickActivator.CurrentJoystickPositionUnclamped.y > 1.5f)
                        _human.Actions.Attacks.AttackKick.StartAction(null);
                }
            }
            if (dir.y < -0.3f && Vector2.Angle(dir, Vector2.down) <= 45)
            {
                _actionMoveInput.DodgeToBack();
                SendAnalytic(analyticDobgeB);
                // Dodging back from a target more than 5.8 units away drops it 0.5 s later.
                if (p.magnitude > _prefDistForLookMode + _extraDistForLookMode)
                    timeStampForClearLookTarget = Time.time + 0.5f;
            }
            if (dir.x < -0.3f && Vector2.Angle(dir, Vector2.left) <= 45)
            {
                _actionMoveInput.DodgeToLeft();
                SendAnalytic(analyticDobgeL);
            }
            if (dir.x > 0.3f  && Vector2.Angle(dir, Vector2.right) <= 45)
            {
                _actionMoveInput.DodgeToRight();
                SendAnalytic(analyticDobgeR);
            }

             
            // Target ahead: turn by the sideways part of its direction. Behind: full turn toward
            // its side.
            if (p.z > 0)
            {
                _valueTurn = p.normalized.x * 1;

            }
            else
            {
                if (p.x > 0)
                {
                    _valueTurn = 1f;

                }
                else
                {
                    _valueTurn = -1f;

                }
            }
            _actionMoveInput.TurnAxis = _valueTurn;

            // Look mode never walks or strafes; motion there comes only from dodges.
            _actionMoveInput.ForwardAxis = 0;
            _valueStrafe = 0;
            _actionMoveInput.StrafeAxis = _valueStrafe;
            Vector3 d = Data.LookTarget.position - Data.TPC_Transform.position;
            // Any hit on mask 1 along the line from 1 unit up toward the target drops the look
            // target.
            if (Physics.Raycast(Data.TPC_Transform.position + Data.TPC_Transform.up, d.normalized, d.magnitude, 1))
                Data.LookTarget = null;
        }

        /// <summary>
        /// Reads the vertical axis with a 0.2 dead zone and halves it while Fire3 is held. It then
        /// limits the value near obstacles found by a 5-unit ray (mask 1) cast from 1 unit up in
        /// the direction of travel.
        /// </summary>
        void ForvardInputHandler()
        {
            float valueMoveAxis = CrossPlatformInputManager.GetAxis(_verticalInput);
            if (Mathf.Abs(valueMoveAxis) < 0.2f)
                valueMoveAxis = 0f;
            if (CrossPlatformInputManager.GetButton("Fire3"))
                valueMoveAxis /= 2f;
            if (valueMoveAxis != 0)
            {
                Vector3 perOnDir;
                if (valueMoveAxis > 0)
                    perOnDir = Data.TPC_Transform.forward;
                else
                    perOnDir = -Data.TPC_Transform.forward;

                RaycastHit resultHit;

                bool hited = Physics.Raycast(Data.TPC_Transform.position + Data.TPC_Transform.up, perOnDir, out resultHit, 5, 1);
                {
                    if (hited)
                    {
                        // A solid collider caps input to ±0.7, and under 1.5 units it stops
                        // movement and opens a 1 s auto-turn window; trigger colliders are
                        // ignored.
                        if (!resultHit.collider.isTrigger)
                        {
                            valueMoveAxis = Mathf.Clamp(valueMoveAxis, -0.7f, 0.7f);
                            if (resultHit.distance < 1.5f)
                            {
                                valueMoveAxis = 0;
                                _timeToAutoTurn = 1;
                            }
                        }
                    }
                }

            }

            
            if (_verticalValue != valueMoveAxis)
            {
                _verticalValue = valueMoveAxis;
                // Squaring while keeping the sign gives finer control at low input: 0.6 becomes
                // 0.36 and -0.6 becomes -0.36.
                _actionMoveInput.ForwardAxis = _verticalValue * Mathf.Abs(_verticalValue);
                if (_actionMoveInput.ForwardAxis != 0)
                {
                    SendAnalytic(analyticMove);
                }
            }
        }

        void TurnInputHandler(float deltaTime)
        {
            float valueTurn = 0;

            // The auto-turn window counts down each frame, and horizontal stick input past 0.2
            // holds it at 1.
            _timeToAutoTurn -= deltaTime;

            if (Mathf.Abs(CrossPlatformInputManager.GetAxis(_inputHorizontal) ) > 0.2f)
            {
                _timeToAutoTurn = 1;
            }

                
            
            // Turning is on while moving forward, while strafe holds a set nonzero value, or
            // during the auto-turn window; otherwise the turn value is 0.
            if (
                _verticalValue != 0 
                || (_valueStrafe != 0 && !(float.IsNegativeInfinity(_valueStrafe))) 
                || _timeToAutoTurn > 0
                )
            {
                // The character's forward in camera space; its x shows how far it points away from
                // the camera's view.
                Vector3 localMainCameraDir = Camera.main.transform.InverseTransformDirection(Data.TPC_Transform.forward);

                if (localMainCameraDir.z > 0)
                {
                    // Turns toward the camera's facing at double rate, so x = 0.3 gives -0.6. When
                    // facing away from the camera, it turns fully instead.
                    valueTurn = -localMainCameraDir.x * 2;
                }
                else
                {
                    if (localMainCameraDir.x > 0)
                    {
                        valueTurn = -1f;
                    }
                    else
                    {
                        valueTurn = 1f;
                    }
                }

            }
            


            if ( _valueTurn != valueTurn)
            {
                _valueTurn = valueTurn;
                _actionMoveInput.TurnAxis = _valueTurn;
            }
        }

        /// <summary>
        /// Sends each analytics event only once, remembering it under a "Saved"-prefixed
        /// PlayerPrefs key.
        /// </summary>
        void SendAnalytic(string name)
        {
            
            if (PlayerPrefs.GetInt("Saved"+name, 0) == 0)
            {
                PlayerPrefs.SetInt("Saved" + name, 1);
                MediatorUnityAnalytics.SendEvent(name,new Dictionary<string, object>());
            }
        }
    }
}
