/*
 * Holds two ability flags for one character, whether it is alive and whether it may melee attack,
 * and both start as true.
 */
using UnityEngine;

namespace TPC_Controller
{
	public class AbilitysActivatorsData
	{
        private bool _isAlive = true;
        private bool _canMeleeAttack = true;

        public AbilitysActivatorsData()
        {
        }

		public bool IsAlive
		{
        	get{return _isAlive;}
        	set{_isAlive=value;}
		}
		public bool CanMeleeAttack
		{
        	get{return _canMeleeAttack;}
        	set{_canMeleeAttack=value;}
		}
	}
}
