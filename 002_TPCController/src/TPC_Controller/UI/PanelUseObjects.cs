/*
 * Shows an on-screen button for the best pickup the player can see. It listens to the static
 * listener's interaction events to remember the melee weapon held in the right or both hands and
 * the one held in the left hand. Each Update scans the visible take interactions and keeps those
 * that would give a stronger weapon or a better shield. It then picks the offer whose two objects
 * are closest together and points a single pooled button at it. UpdateAllUseBtns instead keeps one
 * button per visible interaction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller.UI
{
	public class PanelUseObjects : MonoBehaviour
	{
		[SerializeField]
		private Transform _btnPrefub = null;

		private Human _player = null;

		private MeleeWeapon _myWeap = null;
		private MeleeWeapon _myShield = null;
		
		private List<UseObjectButton> _spawnedBtns = new List<UseObjectButton>();


		private Dictionary<Interaction,UseObjectButton> _interOnBtns = new Dictionary<Interaction, UseObjectButton>();


		void Awake()
		{
		}

		void OnDestroy()
		{
			TPCStaticActionListner.OnAddInteraction -= OnAddInteraction;
			TPCStaticActionListner.OnRemoveInterection -= OnRemoveInteraction;
		}

		void Start()
		{
			TPCStaticActionListner.OnAddInteraction += OnAddInteraction;
			TPCStaticActionListner.OnRemoveInterection += OnRemoveInteraction;
		}

		void OnAddInteraction(Interaction intr)
		{
			HoldInteraction holdIntr = intr as HoldInteraction;
			if( holdIntr!=null )
			{
				if( holdIntr.TakingType == TakingTypes.inBothHands ||
					holdIntr.TakingType == TakingTypes.inRightHand )
				{
					// Right-hand and two-handed holds both count as the weapon. If the held object
					// is not a MeleeWeapon, the cast yields null and the slot is cleared.
					_myWeap = holdIntr.SubmessiveObject as MeleeWeapon;
				}
			}
				if( (holdIntr!=null) &&
					holdIntr.TakingType == TakingTypes.inLeftHand )
				{
					_myShield = holdIntr.SubmessiveObject as MeleeWeapon;
				}
		}

		void OnRemoveInteraction(Interaction intr)
		{
			HoldInteraction holdIntr = intr as HoldInteraction;
			// The weapon slot is cleared only when the removed object is the recorded weapon,
			// while any left-hand removal clears the shield.
			if( (holdIntr!=null) && (holdIntr.SubmessiveObject==_myWeap) )
			{
				if( holdIntr.TakingType == TakingTypes.inBothHands ||
					holdIntr.TakingType == TakingTypes.inRightHand )
				{
					_myWeap = null;
				}
			}
				if( (holdIntr!=null) &&
					holdIntr.TakingType == TakingTypes.inLeftHand )
				{
					_myShield = null;
				}
		}

		/// <summary>
		/// Marks every existing button for removal, unmarks those whose interaction is still
		/// visible and creates buttons for new ones, then destroys whatever is still marked.
		/// Without a Human, all buttons are destroyed.
		/// </summary>
		void UpdateAllUseBtns()
		{
			if( TPCStaticActionListner.TPCHuman==null )
			{
				foreach(var intr in _interOnBtns)
				{
					Destroy( intr.Value.gameObject );
				}

				_interOnBtns.Clear();

				return;
			}

			List<Interaction> removeIntr = new List<Interaction>();
			foreach(var intrBtn in _interOnBtns)
			{
				removeIntr.Add(intrBtn.Key);
			}

			var intersOnVisible = TPCStaticActionListner.TPCHuman.GetPosibleInteractionsOnVisible();
			foreach(var intr in intersOnVisible)
			{
				if( !_interOnBtns.ContainsKey(intr) )
				{
					Transform objBtn = Transform.Instantiate(_btnPrefub,transform);
					_interOnBtns.Add(intr,objBtn.GetComponent<UseObjectButton>());
					objBtn.GetComponent<UseObjectButton>().InteractionOnClick = intr;

					removeIntr.Remove(intr);
				}
				else
				{
					removeIntr.Remove(intr);
				}
			}
			foreach(Interaction removeIntrI in removeIntr)
			{
				Destroy( _interOnBtns[removeIntrI].gameObject );
				_interOnBtns.Remove(removeIntrI);
			}
		}

		void Update()
		{
			if( TPCStaticActionListner.TPCHuman==null )
			{
				return;
			}

			Interaction intrBest = null;
			int countUpdateBtn = 0;
			var intersOnVisible = TPCStaticActionListner.TPCHuman.GetPosibleInteractionsOnVisible();
			foreach(var intr in intersOnVisible)
			{
				// Skips anything that is not a TakeInteraction into one of the three hand types;
				// && binds tighter than ||, so this reads as not-a-take or none-of-the-three.
				if(!(intr is TakeInteraction) ||
					(intr as TakeInteraction).TakingType!=TakingTypes.inBothHands &&
					(intr as TakeInteraction).TakingType!=TakingTypes.inLeftHand &&
					(intr as TakeInteraction).TakingType!=TakingTypes.inRightHand
					)
				{
					continue;
				}

				TakeInteraction takeIntr = intr as TakeInteraction;
				MeleeWeapon meleeWeap = intr.SubmessiveObject as MeleeWeapon;
				Interaction intrInsert = null;

				if( (takeIntr!=null) && (meleeWeap!=null) )
				{
					if( takeIntr.TakingType == TakingTypes.inRightHand ||
						takeIntr.TakingType == TakingTypes.inBothHands
						)
					{
						// A weapon qualifies only if nothing is held or if it is stronger than the
						// held one, for example AttackPower 12 over a held 10.
						if( _myWeap==null || meleeWeap.AttackPower>_myWeap.AttackPower )
						{
							intrInsert = intr;
						}
					}
						if( takeIntr.TakingType == TakingTypes.inLeftHand )
						{
							if( _myShield==null || meleeWeap.MaxBlockPower>_myShield.MaxBlockPower )
							{
								// A shield qualifies when it blocks more than the held one, or
								// none is held, and HoldInteraction reports the current weapon as
								// taken in the right hand.
								if( HoldInteraction.GetCurrentTakingType(_myWeap) == TakingTypes.inRightHand )
								{
									intrInsert = intr;
								}
							}
						}
				}

				if( intrInsert==null )
				{
					continue;
				}

				// Among the qualifying offers, the shortest distance between master and submissive
				// objects wins. Ties keep the earlier offer because the comparison is strict.
				if( intrBest==null )
				{
					intrBest = intrInsert;
				}
				else if( Vector3.Distance(intrBest.MasterObject.ObjTransform.position,intrBest.SubmessiveObject.ObjTransform.position)>Vector3.Distance(intrInsert.MasterObject.ObjTransform.position,intrInsert.SubmessiveObject.ObjTransform.position) )
				{
					intrBest = intrInsert;
				}
			}

			// countUpdateBtn is at most 1 here, so the pool grows to one button only if it is
			// empty, and that button is reused each frame. The loop below destroys any extras,
			// which leaves no button when no offer qualifies.
			if( intrBest!=null )
			{
				while(countUpdateBtn>=_spawnedBtns.Count)
				{
					Transform objBtn = Transform.Instantiate(_btnPrefub,transform);
					_spawnedBtns.Add(objBtn.GetComponent<UseObjectButton>());
				}
				_spawnedBtns[countUpdateBtn].InteractionOnClick = intrBest;
				countUpdateBtn++;		
			}
			while(countUpdateBtn<_spawnedBtns.Count)
			{
				Destroy( _spawnedBtns[countUpdateBtn].gameObject );
				_spawnedBtns.RemoveAt(countUpdateBtn);
			}

		}
	}
}
