using UnityEngine;
using System;
using System.Globalization;

namespace DZ_RPG_Engine
{
    /// <summary>
    /// One catalogue character: level, fraction, looks, stats, name and equipment. Equipment is
    /// kept as catalogue indices: _cloth into RPGObjectsAsset's clothes (-1 = none), _weapons into
    /// its whole weapon array.
    /// </summary>
    [Serializable]
    public struct NPCAssetParameters
    {
        [SerializeField]
        private int _level;
        [SerializeField]
        private int _fraction;
        [SerializeField]
        private int _appearance;
        [SerializeField]
        private string _name;
        [SerializeField]
        private float _health;
        [SerializeField]
        private float _strength;
        [SerializeField]
        private float _endurance;
        [SerializeField]
        private int _cloth;
        [SerializeField]
        private int[] _weapons;

        /// <summary>
        /// Format "level|fraction|appearance|name|health|strength|endurance|cloth|weapon|weapon...",
        /// for example "2|2|4|Brutus|30|12|15|1|6|14", floats in invariant culture. Every field after
        /// the cloth is a weapon index; there may be none.
        /// </summary>
        public NPCAssetParameters(string serialized)
        {
            string[] subStrings = serialized.Split('|');
            _level = int.Parse(subStrings[0]);
            _fraction = int.Parse(subStrings[1]);
            _appearance = int.Parse(subStrings[2]);
            _name = subStrings[3];
            _health = float.Parse(subStrings[4], CultureInfo.InvariantCulture);
            _strength = float.Parse(subStrings[5], CultureInfo.InvariantCulture);
            _endurance = float.Parse(subStrings[6], CultureInfo.InvariantCulture);
            _cloth = int.Parse(subStrings[7]);
            _weapons = new int[subStrings.Length - 8];
            for (int i = 0; i < _weapons.Length; i++)
            {
                _weapons[i] = int.Parse(subStrings[8 + i]);
            }
        }

        /// <summary>
        /// Produces the format the string constructor reads.
        /// </summary>
        public string Serialize()
        {
            string res = _level + "|" + _fraction + "|" + _appearance + "|" + _name
                + "|" + _health.ToString(CultureInfo.InvariantCulture)
                + "|" + _strength.ToString(CultureInfo.InvariantCulture)
                + "|" + _endurance.ToString(CultureInfo.InvariantCulture)
                + "|" + _cloth;
            if (_weapons != null)
            {
                foreach (int weapon in _weapons)
                {
                    res += "|" + weapon;
                }
            }
            return res;
        }

        public int Level => _level;
        public int Fraction => _fraction;

        /// <summary>
        /// A new character each call. fraction -1 keeps the stored fraction, any other value
        /// replaces it. Each weapon goes to the first slot its kind allows, the cloth on the body.
        /// </summary>
        public HumanCharacter GetHuman(int fraction)
        {
            HumanCharacter human = new HumanCharacter(Vector3.zero, new Quaternion(), _appearance, _health);
            human.Name = _name;
            human.MaxSterngth = _strength;
            human.MaxEndurence = _endurance;
            human.CurrentEndurence = _endurance;
            human.FractionMask = fraction == -1 ? _fraction : fraction;

            if (_cloth >= 0)
            {
                ClothArmor cloth = RPGObjectsAsset.Instance.GetCloth(_cloth);
                human.ClosedOnHuman.TryCarryObject(cloth.CarringTypes[0], cloth);
            }
            if (_weapons != null)
            {
                foreach (int num in _weapons)
                {
                    Weapon weapon = RPGObjectsAsset.Instance.GetWeapon(num);
                    human.ClosedOnHuman.TryCarryObject(weapon.CarringTypes[0], weapon);
                }
            }
            return human;
        }
    }
}
