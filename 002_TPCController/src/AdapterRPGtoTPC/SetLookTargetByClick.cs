/*
 * Lets a short tap or click on the screen pick a new look target for the player's character.
 * Touches are tracked in Update by finger ID, and pointer events arrive through the EventSystem
 * handlers. Either path calls CheckNewLookTarget only when press and release lie less than five
 * pixels apart, so drags are ignored. CheckNewLookTarget rejects points inside the block zones,
 * sweeps a capsule along the camera ray and makes the first living hostile human it hits the look
 * target.
 */
using System.Collections.Generic;
using DZ_RPG_Engine;
using TPC_Controller;
using UnityEngine;
using UnityEngine.EventSystems;

namespace AdapterRPGtoTPC
{
    public class SetLookTargetByClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Largest screen distance, in pixels, between press and release for the gesture to count
        /// as a tap.
        /// </summary>
        private const float _maxDraging = 5f;
        const string analyticSelect = "Fight_Change_Enemy"; 
        /// <summary>
        /// Screen rectangles where a tap never changes the target.
        /// </summary>
        [SerializeField] private RectTransform[] _blockZones = new RectTransform[0];

        /// <summary>
        /// -1 means no finger is being tracked.
        /// </summary>
        private int _touchID = -1;
        private Vector2 lastDownPos = Vector3.zero;
        private Vector2 lastUpPos = Vector3.zero;
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            var touches = Input.touches;
            foreach (var touch in touches)
            {
                // The first touch seen while idle becomes the tracked finger, and the return skips
                // the release check below for this frame.
                if (_touchID == -1)
                {
                    _touchID = touch.fingerId;
                    lastDownPos = touch.position;
                    lastUpPos = touch.position;
                    return;
                }

                if (_touchID == touch.fingerId)
                {
                    lastUpPos = touch.position;
                    return;
                }
            }

            // Reaching here with a tracked finger means that finger is no longer in Input.touches,
            // so it was lifted and lastUpPos is its release point.
            if (_touchID != -1)
            {
                    if (Vector2.Distance(lastDownPos, lastUpPos) < _maxDraging)
                    {
                        CheckNewLookTarget(lastUpPos);
                    }
            }

            // Resetting after every frame with no tracked touch makes the next touch start a fresh
            // gesture.
            _touchID = -1;
        }

        public void OnPointerDown(PointerEventData data)
        {
            lastDownPos = data.position;
        }

        public void OnPointerUp(PointerEventData data)
        {
            if (Vector2.Distance(lastDownPos, data.position) < _maxDraging)
            {
                CheckNewLookTarget(data.position);
            }
        }


        private void CheckNewLookTarget(Vector2 pointOnScreen)
        {
            foreach (var iter in _blockZones)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(iter, pointOnScreen))
                {
                    return;
                }
            }

            if (TPCStaticActionListner.TPCHuman == null)
                return;
        
            var humanRPG = RPGGOTransformsManager.GetRPGGO(TPCStaticActionListner.TPCHuman.ObjTransform) as HumanCharacter;
        
			if (Camera.main == null)
				return;
        
            var ray = Camera.main.ScreenPointToRay(new Vector3(pointOnScreen.x, pointOnScreen.y, 0));
        
            // The capsule has radius 1 and sweeps 40 units along the ray, and the mask 1 << 8
            // limits hits to layer 8.
            foreach (var raycastHit in Physics.CapsuleCastAll(ray.origin + ray.direction * 2, ray.direction * 40, 1, ray.direction, 40, 1 << 8))
            {
                HumanCharacter humHit = RPGGOTransformsManager.GetRPGGO(raycastHit.transform) as HumanCharacter;
            
                // Accepts only a registered human that is not the player, has a different
                // FractionMask and still has health; the loop stops at the first such hit whether
                // or not the target changed.
                if (humHit != null &&humHit != humanRPG && humHit.FractionMask != humanRPG.FractionMask && humHit.CurrentHealth > 0)
                {
                    var userCont = TPCStaticActionListner.TPCHuman.ObjTransform.GetComponent<UserController>();
                    if (userCont != null && userCont.LookTarget != raycastHit.transform)
                    {
                        userCont.LookTarget = raycastHit.transform;
                        SendAnalyticChangeEnamy();
                    }

                    break;
                }
            }
        }
        void SendAnalyticChangeEnamy()
        {
		    // The PlayerPrefs flag makes the analytics event fire once per device: the first
		    // target change sets it to 1, and later calls skip sending.
		    if(PlayerPrefs.GetInt("SavedFight_Change_Enemy", 0) == 0)
            {
                PlayerPrefs.SetInt("SavedFight_Change_Enemy", 1);
                MediatorUnityAnalytics.SendEvent(analyticSelect, new Dictionary<string, object>());
		    }
		}
    }
}
