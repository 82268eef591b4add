/*
 * Maintains the player's automatic look target on each physics step. Start caches the RPG human
 * registered for this transform, the engine Human and the UserController. CheckLookTarget first
 * clears the target when no weapon is held, when the target is over 40 units away, or when it is
 * no longer a living registered human. It then scans visible objects within 3 units and switches
 * to a living human of another FractionMask that is under half the current target's distance and
 * not blocked by Default-layer geometry.
 */
using DZ_RPG_Engine;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;

namespace AdapterRPGtoTPC {
	public class UserCharacterAdapter : MonoBehaviour
	{

		private HumanCharacter _humanRPGObject;
		private UserController _userController;

		private Human _human;


		// Use this for initialization
		void Start () {
			RPGGameObject rpgGO;
			RPGGOTransformsManager.TryGetRPGGO(transform, out rpgGO);
			_human =  InteractiveObject.Get(transform) as Human;
			_humanRPGObject = rpgGO as HumanCharacter;
		
			_userController  = GetComponent<UserController>();
		}
	
		void FixedUpdate ()
		{
			CheckLookTarget();

		}

		/// <summary>
		/// True when any object carried in one or both hands is an RPG Weapon; items carried
		/// anywhere else do not count.
		/// </summary>
		private bool CheckWeaponInHand()
		{
			foreach (var carObj in _humanRPGObject.ClosedOnHuman.AllCarringObjects)
			{
				if (carObj.UsedClosingType == CarringType.inBothHands || 
				    carObj.UsedClosingType == CarringType.inLeftHand || 
				    carObj.UsedClosingType == CarringType.inRightHand)
				{
					if (carObj.CarredRPGGameObject is DZ_RPG_Engine.Weapon)
						return true;
				}
			}

			return false;
		}
	private void CheckLookTarget()	
		{
			if (_userController == null)
				return;

			if (!CheckWeaponInHand())
			{
				_userController.LookTarget = null;
				return;
			}
			
			if(_userController.LookTarget != null)
			{
				if (Vector3.Distance(transform.position, _userController.LookTarget.position) > 40)
				{
					_userController.LookTarget = null;
					return;
				}
				else
				{
					RPGGameObject rpgObj;
					if (RPGGOTransformsManager.TryGetRPGGO(_userController.LookTarget, out rpgObj))
					{
						if (!(rpgObj is HumanCharacter) || (rpgObj as HumanCharacter).CurrentHealth <= 0)
						{
							_userController.LookTarget = null;
						}
					}
					else
					{
						_userController.LookTarget = null;
					}
				}
			}
			
			foreach (var visiObj in _human.GetVisible())
			{
				if (Vector3.Distance(transform.position, visiObj.GetVisiblePos()) > 3f)
				{
					continue;
				}
				RPGGameObject rpgObj;
				if (RPGGOTransformsManager.TryGetRPGGO(visiObj.ObjTransform, out rpgObj))
				{
					if (rpgObj is HumanCharacter && _humanRPGObject.FractionMask != ((rpgObj as HumanCharacter).FractionMask)  && (rpgObj as HumanCharacter).CurrentHealth > 0)
					{
						// A candidate replaces the current target only when it is closer than half
						// the target's distance: with a target 4 units away, a visible enemy must
						// be under 2 units away.
						if(_userController.LookTarget == null || Vector3.Distance(_userController.LookTarget.position, transform.position) / 2 > Vector3.Distance(visiObj.GetVisiblePos(), transform.position))
						{
							Vector3 dir = visiObj.ObjTransform.position - transform.position;  

							// Line of sight is tested from one unit above the character's origin
							// along the full distance to the candidate; any hit on the Default
							// layer blocks the switch.
							if (!Physics.Raycast(transform.position + transform.up, dir.normalized, dir.magnitude, LayerMask.GetMask("Default"))) 
							{
								_userController.LookTarget = visiObj.ObjTransform;
							}
						} 
						
					}
					
				}
			
			}

		}
	}
}
