/*
 * Eases a camera transform's local pose toward one of three sample transforms: a free sample and
 * two fight samples turned left and right around a pivot. A fight side is chosen only while its
 * sample has an unobstructed view of the player and the look target. Start builds a mode
 * dictionary from the serialized array and places the fight samples. FixedUpdate first waits for
 * the player's UserController, then eases the pose and calls CheckMode, which uses _nextTime as a
 * cooldown before switching modes. A second component casts a ray from the camera rig's target
 * toward the camera and switches between exterior, interior and face-view offsets. Its
 * CurrentTransform setter holds off outward moves for one second and snaps the main camera on
 * inward moves.
 */
using System;
using System.Collections.Generic;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityStandardAssets.Cameras;

namespace TPC_Controller
{
    public class CameraAutoOffseter : MonoBehaviour
    {
        /// <summary>
        /// Fight samples are rotated about this pivot's world position, around the world up axis.
        /// </summary>
        public Transform offsetsPivot;
        /// <summary>
        /// Sample being approached. It stays null until the first SetTargetOffsets call, so
        /// FixedUpdate does not move the camera before then.
        /// </summary>
        Transform _targetOffset;
        /// <summary>
        /// CheckMode makes no decision while Time.time is below this value.
        /// </summary>
        float _nextTime;
        /// <summary>
        /// Found lazily in FixedUpdate once the player human exists, and kept from then on.
        /// </summary>
        UserController _userController;


        public enum OffsetMode
        {
            free,
            fightToRight, fightToLeft
        }

        [Serializable]
        public class CameraOffsetParameters
        {
            public OffsetMode mode;
            public Transform offsetSemple;
        }

        /// <summary>
        /// Each mode must appear exactly once. Start throws on a duplicate mode, and a missing
        /// free, fightToRight or fightToLeft entry throws when it is looked up.
        /// </summary>
        [SerializeField] CameraOffsetParameters[] _offsets = new CameraOffsetParameters[0];
        Dictionary<OffsetMode, CameraOffsetParameters> _offsetsDict = new Dictionary<OffsetMode, CameraOffsetParameters>();

        OffsetMode _currentMode = OffsetMode.free;

        private void Start()
        {
            foreach (CameraOffsetParameters item in _offsets)
            {
                _offsetsDict.Add(item.mode, item);
            }
            RepositionOffsets();
        }

        /// <summary>
        /// Copies the free sample's local pose into both fight samples, then orbits them about the
        /// pivot by the "_cameraAngle" preference (default 1) times 20 degrees. Right gets the
        /// negative angle and left the positive one; for example, a stored 1.5 gives -30 and +30
        /// degrees. Because the copy happens first, repeated calls give the same result instead of
        /// adding up.
        /// </summary>
        public void RepositionOffsets()
        {
            _offsetsDict[OffsetMode.fightToRight].offsetSemple.localPosition = _offsetsDict[OffsetMode.free].offsetSemple.localPosition;
            _offsetsDict[OffsetMode.fightToRight].offsetSemple.localRotation = _offsetsDict[OffsetMode.free].offsetSemple.localRotation;
            _offsetsDict[OffsetMode.fightToRight].offsetSemple.RotateAround(offsetsPivot.position, Vector3.up, -PlayerPrefs.GetFloat("_cameraAngle", 1f) * 20);
            _offsetsDict[OffsetMode.fightToLeft].offsetSemple.localPosition = _offsetsDict[OffsetMode.free].offsetSemple.localPosition;
            _offsetsDict[OffsetMode.fightToLeft].offsetSemple.localRotation = _offsetsDict[OffsetMode.free].offsetSemple.localRotation;
            _offsetsDict[OffsetMode.fightToLeft].offsetSemple.RotateAround(offsetsPivot.position, Vector3.up, PlayerPrefs.GetFloat("_cameraAngle", 1f) * 20);
        }

        private void FixedUpdate()
        {
            // Until the player human exists, every step returns here, so CheckMode never reads a
            // null controller.
            if (_userController == null)
            {
                if (TPCStaticActionListner.TPCHuman != null)
                {
                    _userController = TPCStaticActionListner.TPCHuman.ObjTransform.GetComponent<UserController>();
                }
                return;
            }

            if (_targetOffset != null)
            {
                // Moves at 5 units and 150 degrees per second of fixed time. With fixedDeltaTime
                // 0.02 that is 0.1 units and 3 degrees per step.
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, _targetOffset.localPosition, Time.fixedDeltaTime*5);
                transform.localRotation = Quaternion.RotateTowards(transform.localRotation, _targetOffset.localRotation, Time.fixedDeltaTime * 150);
            }
            CheckMode();
        }

        private void CheckMode()
        {
            if (_nextTime > Time.time)
            {
                return;
            }
            // With no look target, or one more than 7 units from the player, free is chosen
            // without going through the state switch below.
            if ((_userController.LookTarget == null)||(Vector3.Distance(_userController.transform.position, _userController.LookTarget.position)>7))
            {
                SetTargetOffsets(OffsetMode.free);
                return;
            }
            // From free, the right side is tried before the left. A fight mode falls back to free
            // only when its own sample loses its view, so left and right never swap directly.
            switch (_currentMode)
            {
                case OffsetMode.free:
                    if (CheckOffsetViewed(OffsetMode.fightToRight))
                    {
                        SetTargetOffsets(OffsetMode.fightToRight);
                        return;
                    }
                    if (CheckOffsetViewed(OffsetMode.fightToLeft))
                    {
                        SetTargetOffsets(OffsetMode.fightToLeft);
                        return;
                    }
                    break;
                case OffsetMode.fightToLeft:
                    if (!CheckOffsetViewed(OffsetMode.fightToLeft))
                    {
                        SetTargetOffsets(OffsetMode.free);
                        return;
                    }
                    break;
                case OffsetMode.fightToRight:
                    if (!CheckOffsetViewed(OffsetMode.fightToRight))
                    {
                        SetTargetOffsets(OffsetMode.free);
                        return;
                    }
                    break;
                default:
                    break;
            }
        }

        private void SetTargetOffsets(OffsetMode mode)
        {
            // The cooldown is set only on a real change: 2 seconds after returning to free and 0.5
            // seconds after entering a fight side. Repeating the current mode only refreshes the
            // target.
            if (_currentMode != mode)
            {

                if (mode == OffsetMode.free)
                {
                    _nextTime = Time.time + 2f;
                }
                else
                {
                    _nextTime = Time.time + 0.5f;
                    
                }
            }
            _currentMode = mode;
            _targetOffset = _offsetsDict[mode].offsetSemple;
        }

        /// <summary>
        /// The first test casts a ray from 5 units in front of the sample back to the sample,
        /// against layer mask 1 (layer 0). The second test casts a sphere of radius 0.5 from the
        /// sample 5 units forward, against mask 256 (layer 8). A hit on anything outside the
        /// player's or the look target's hierarchy returns false; otherwise the result is true.
        /// </summary>
        bool CheckOffsetViewed(OffsetMode mode)
        {
            CameraOffsetParameters parameters = _offsetsDict[mode];

            foreach (RaycastHit raycastHit in Physics.RaycastAll(parameters.offsetSemple.position + parameters.offsetSemple.forward*5f, -parameters.offsetSemple.forward, 5f, 1))
            {
                if ((raycastHit.transform.root == _userController.LookTarget.root) || (raycastHit.transform.root == _userController.transform.root))
                {
                    continue;
                }
                return false;
            }

            foreach (RaycastHit raycastHit in Physics.SphereCastAll(parameters.offsetSemple.position, 0.5f, parameters.offsetSemple.forward, 5f, 256))
            {
                if ((raycastHit.transform.root == _userController.LookTarget.root) || (raycastHit.transform.root == _userController.transform.root))
                {
                    continue;
                }
                return false;
            }


            return true;
        }
    }

    /// <summary>
    /// Each fixed step, picks one of three offset transforms for this rig from how far the first
    /// layer-0 hit lies between the rig's target and the camera.
    /// </summary>
    public class CameraOffsetExtIntSwetcher : MonoBehaviour
    {
        [SerializeField] Transform transForExterior;
        [SerializeField] Transform transForInterior;
        [SerializeField] Transform transForFaceView;
        private AutoCamWithTargetGetter _autoCam;
        /// <summary>
        /// Both distances are replaced in Start by the matching offset's local distance plus 0.5;
        /// for example, 3.5 becomes 4.0.
        /// </summary>
        private float _exteriorMinDist = 4;
        private float _interiorMinDist = 2;
        private float _nextOffsetChangeTime;
        private Transform _currentTransform;
        private float _timer;

        /// <summary>
        /// Assigning the current value does nothing. An offset farther from the parent than the
        /// current one is refused until one second after the last change. A nearer one moves the
        /// main camera straight to its world position. On acceptance, the local pose is copied and
        /// the one-second timer restarts.
        /// </summary>
        public Transform CurrentTransform
        {
            get
            {
                return _currentTransform;
            }
            set
            {
                if (_currentTransform == value)
                {
                    return;
                }
                if (_currentTransform != null)
                {
                    if (_currentTransform.localPosition.sqrMagnitude < value.localPosition.sqrMagnitude)
                    {
                        if (_nextOffsetChangeTime > Time.time)
                        {
                            return;
                        }
                    }
                }
                if (_currentTransform != null)
                {
                    if (_currentTransform.localPosition.sqrMagnitude > value.localPosition.sqrMagnitude)
                    {
                        Camera.main.transform.position = value.position;
                    }
                }

                _currentTransform = value;
                _nextOffsetChangeTime = Time.time + 1;
                transform.localPosition = _currentTransform.localPosition;
                transform.localRotation = _currentTransform.localRotation;
            }
        }

        void Start()
        {
            _exteriorMinDist = transForExterior.localPosition.magnitude + 0.5f;
            _interiorMinDist = transForInterior.localPosition.magnitude + 0.5f;
            // Searches the whole hierarchy under this object's root.
            _autoCam = transform.root.GetComponentInChildren<AutoCamWithTargetGetter>();
        }

        void FixedUpdate()
        {
            Work();
        }

        private void Work()
        {
            if (_autoCam == null)
            {
                return;
            }
            if (Camera.main == null)
            {
                return;
            }
            if (_autoCam.Target == null)
            {
                return;
            }

            Vector3 to = (Camera.main.transform.position - _autoCam.Target.position).normalized;

            // When this transform sits within about 0.71 units of its parent origin (squared
            // length below 0.5), the camera's backward vector is used as the direction instead.
            if (transform.localPosition.sqrMagnitude<0.5f)
            {
                to = -Camera.main.transform.forward;
            }

            Debug.DrawLine(_autoCam.Target.position, _autoCam.Target.position + to.normalized*_exteriorMinDist);
            RaycastHit hit;
            // Layer mask 1 is used, with reach equal to the exterior distance. For example, with 4
            // and 2: no hit gives exterior, a hit at 3 gives interior, and a hit at 1.5 gives face
            // view.
            if (Physics.Raycast(_autoCam.Target.position, to, out hit, _exteriorMinDist, 1))
            {
                if (hit.distance > _interiorMinDist)
                {
                    CurrentTransform = transForInterior;
                }
                else
                {
                    CurrentTransform = transForFaceView;
                }
            }
            else
            {
                CurrentTransform = transForExterior;
            }
        }
    }
}
