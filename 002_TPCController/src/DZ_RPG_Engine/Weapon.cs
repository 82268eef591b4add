using UnityEngine;
using System;

namespace DZ_RPG_Engine
{
    /// <summary>
    /// A weapon or a shield. Its kind decides the hands it is carried in: one-handed in the right
    /// hand, shield in the left, two-handed and bow in both.
    /// </summary>
    [Serializable]
    public class Weapon : RPGGameObject
    {
        private WeaponType _weaponType;
        private float _length;

        public Weapon(Vector3 position, Quaternion orientation, WeaponType type, int appearance, float length, float mass) : base(position, orientation, mass)
        {
            _weaponType = type;
            _appearance = appearance;
            _length = length;

            switch (type)
            {
                case WeaponType.oneHand:
                    _carringTypes = new CarringType[] { CarringType.inRightHand };
                    break;
                case WeaponType.shield:
                    _carringTypes = new CarringType[] { CarringType.inLeftHand };
                    break;
                default:
                    _carringTypes = new CarringType[] { CarringType.inBothHands };
                    break;
            }
        }

        public WeaponType Weapon_Type => _weaponType;
        public float Length => _length;
    }
}
