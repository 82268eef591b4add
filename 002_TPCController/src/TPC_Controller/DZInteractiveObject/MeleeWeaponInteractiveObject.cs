/*
 * Creates a MeleeWeapon interactive object in Awake from its inspector values and this transform,
 * and calls Destroy on it when the component is destroyed.
 */
using UnityEngine;

namespace TPC_Controller.DZInteractiveObject
{
    public class MeleeWeaponInteractiveObject : MonoBehaviour
    {
        [SerializeField]
		private float _attackDistance = 1.5f;
        [SerializeField]
        private float _attackPower = 1;
        [SerializeField]
        private float _attackDuration = 1;
        [SerializeField]
        private float _damageDelay = 1;
        
        [SerializeField]
        private float _blockAngle = 30f;
        [SerializeField]
        private float _blockPower = 1;

        private InteractiveObject _io;

        private void Awake()
        {
            // Arguments follow the MeleeWeapon constructor order: distance, power, duration,
            // damage delay, block angle, then block power.
            _io = new MeleeWeapon(_attackDistance, _attackPower, _attackDuration, _damageDelay, _blockAngle, _blockPower, transform);
        }

        private void OnDestroy()
        {
            _io.Destroy();
        }
    }
}
