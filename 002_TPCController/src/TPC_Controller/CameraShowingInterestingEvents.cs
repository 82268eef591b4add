/*
 * Plays a slow-motion and camera-turn effect when a kill is reported through the static methods.
 * Those methods set a shared duration and turn end time, then raise a static event that each
 * enabled instance subscribes to in OnEnable. The handler aims at the victim's hips bone, starts
 * the effect timer and disables CameraAutoOffseter. Update turns the camera toward the hips in
 * unscaled time until the turn time passes, then re-enables the offseter. Update also eases a
 * TimeScaleLimit registered with TimeScaleManager toward 0.1 while the effect runs and back toward
 * 1 otherwise. FixedUpdate ends the effect at its stop time or when the target is gone.
 */
using System;
using System.Collections.Generic;
using DZTimeScale;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityStandardAssets.Cameras;

namespace TPC_Controller
{
    public class CameraShowingInterestingEvents : MonoBehaviour
    {
        /// <summary>
        /// When false, Update returns at once, so neither the turn nor the time-scale easing runs
        /// and the limit stays at its last value.
        /// </summary>
        public static bool SlowMotionEnabled = true;

        private const float _timeScale = 0.1f;
        /// <summary>
        /// Static and shared by all instances; each report overwrites it before the handlers read
        /// it.
        /// </summary>
        private static float _duration = 0.3f;
        private float _stopTime;
        private Transform _interestingObject;
        private TimeScaleLimit _timeLimit;
        private static System.Action<Transform> OnKillingEvent;
        private CameraAutoOffseter _cameraAutoOffseter;

        /// <summary>
        /// A confirmed kill turns the camera until 0.05 / 0.1 / 2 = 0.25 seconds of Time.time after
        /// the call.
        /// </summary>
        public static void OnHumanKilling(Transform humanObjectTransform)
        {
            _duration = 0.05f;
            _stopTurnEffectTime = Time.time + _duration / _timeScale / 2;
            if (OnKillingEvent != null)
            {
                OnKillingEvent(humanObjectTransform);
            }
        }

        /// <summary>
        /// For example, a duration of 0.2 keeps the turn running for 0.2 / 0.1 + 1 = 3 seconds of
        /// Time.time.
        /// </summary>
        public static void OnPredictHumanKilling(Transform humanObjectTransform, float duration)
        {
            _duration = duration;
            _stopTurnEffectTime = Time.time + _duration / _timeScale + 1;
            if (OnKillingEvent != null)
            {
                OnKillingEvent(humanObjectTransform);
            }
        }

        private void OnEnable()
        {
            _cameraAutoOffseter = GetComponent<CameraAutoOffseter>();
            OnKillingEvent += OnKilling;
            // The limit starts at 1, so registering it leaves the current speed unchanged until an
            // effect begins.
            _timeLimit = new TimeScaleLimit(1f);
            TimeScaleManager.Add(_timeLimit);
        }

        private void OnDisable()
        {
            OnKillingEvent -= OnKilling;
            StopEffect();
            TimeScaleManager.Remove(_timeLimit);
        }

        static float _stopTurnEffectTime;

        private void FixedUpdate()
        {
            // Zero marks an idle effect.
            if (_stopTime == 0f)
            {
                return;
            }
            // Time.time slows with the time scale, so at 0.1 the effect lasts about ten times
            // longer in real time.
            if ((_stopTime <= Time.time) || (_interestingObject == null))
            {
                StopEffect();
            }
        }

        /// <summary>
        /// Yaws and pitches toward the target at 20 times its local x and y offset per unscaled
        /// second. It moves forward 1 unit per second when the target is within about 25 degrees
        /// ahead and more than 2.5 units away. Unless the victim is the player, it then orbits the
        /// target at 20 degrees per second, with the direction chosen by which side of the camera
        /// the player is on.
        /// </summary>
        void TurnEffectUpdate(float deltaTime)
        {
            if (_stopTurnEffectTime < Time.time)
            {
                // Once the turn time passes, this runs every frame and keeps the offseter enabled.
                _cameraAutoOffseter.enabled = true;
                return;
            }
            if (_interestingObject == null)
            {
                return;
            }
            Vector3 targetPos = transform.InverseTransformPoint(_interestingObject.position);
            transform.Rotate(transform.up, targetPos.x*20*deltaTime);
            transform.Rotate(transform.right, -targetPos.y*20*deltaTime);
            if ((targetPos.normalized.z>0.9f)&&(targetPos.z>2.5f))
            {
                transform.position += transform.forward * deltaTime * 1;
            }

            if (TPCStaticActionListner.TPCHuman == null)
            {
                return;
            }
            if (TPCStaticActionListner.TPCHuman.ObjTransform.root == _interestingObject.root)
            {
                return;
            }

            if (transform.InverseTransformPoint(TPCStaticActionListner.TPCHuman.ObjTransform.position).x > 0)
            {
                transform.RotateAround(_interestingObject.position, Vector3.up, 20*deltaTime);
            }
            else
            {
                transform.RotateAround(_interestingObject.position, Vector3.up, -20 * deltaTime);
            }
        }

        private void Update()
        {
            if (!SlowMotionEnabled)
            {
                return;
            }

            TurnEffectUpdate(Time.unscaledDeltaTime);
            float targetTimeScale = 1;

            if (_interestingObject != null)
            {
                if (_stopTime > 0f)
                {
                    targetTimeScale = _timeScale;
                }
            }

            if (_timeLimit.MaxTimeScale == targetTimeScale)
            {
                return ;
            }

            float moveSpeed = 500;

            // Easing down into slow motion runs at 500 per second, which is practically immediate.
            // Easing back up runs at 1 per second, so going from 0.1 to 1 takes 0.9 real seconds.
            if (_timeLimit.MaxTimeScale < targetTimeScale)
            {
                moveSpeed = 1;
            }

            _timeLimit.MaxTimeScale = Mathf.MoveTowards(_timeLimit.MaxTimeScale, targetTimeScale, Time.unscaledDeltaTime * moveSpeed); 
        }

        private void OnKilling(Transform humanObjectTransform)
        {
            // The victim needs an Animator, and the effect follows its hips bone.
            _interestingObject = humanObjectTransform.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips);
            StartEffect();
        }

        private void StartEffect()
        {
            // A new report restarts the timer from the current time.
            StopEffect();
            _stopTime = Time.time+_duration;
            _cameraAutoOffseter.enabled = false;
        }

        private void StopEffect()
        {
            _stopTime = 0f;
        }
    }
}
