/*
 * Provides a single shared catalogue of weapon, cloth and NPC templates and builds game objects
 * from it. On first access the catalogue is loaded from a Resources asset, or created empty, and
 * it is then overridden by Unity Remote Settings whenever they update. Each override builds a new
 * asset that takes remote entries where their count key exists and keeps the old arrays otherwise.
 * The parameter structs carry each entry as a pipe-separated string for that remote transfer.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;

namespace DZ_RPG_Engine
{
    public class RPGObjectsAsset : ScriptableObject
    {
        /// <summary>
        /// Remote data is applied only when its remoteSettingsVersion is at most this value.
        /// </summary>
        public const int RemoteSettingsVersion = 1;

        private static RPGObjectsAsset _instance=null;

        [SerializeField]
        private WeaponAssetParameters[] _weapons=new WeaponAssetParameters[0];
        [SerializeField]
        private ClothAssetParameters[] _clothes=new ClothAssetParameters[0];
        [SerializeField]
        private NPCAssetParameters[] _npcs=new NPCAssetParameters[0];

        public static RPGObjectsAsset Instance
        {
            get
            {
                // Runs once, because HandleRemoteUpdate always leaves _instance set, so the
                // handler is subscribed only once. The immediate call applies any remote values
                // already cached.
                if(_instance == null)
                {
                    _instance = Resources.Load<RPGObjectsAsset>("RPGObjectsAsset");
                    if (_instance == null)
                        _instance = ScriptableObject.CreateInstance<RPGObjectsAsset>();
                    RemoteSettings.Updated += HandleRemoteUpdate;
                    HandleRemoteUpdate();
                }
                return _instance;
            }
        }

        private static void HandleRemoteUpdate()
        {
            // A missing key defaults to int.MaxValue, so remote data without an explicit version
            // is ignored entirely.
            int remoteSettingsVersion = RemoteSettings.GetInt("remoteSettingsVersion", int.MaxValue);
            if (remoteSettingsVersion > RemoteSettingsVersion)
                return;

            // Builds a replacement rather than editing in place, so references to the previous
            // instance obtained earlier keep the old arrays.
            RPGObjectsAsset asset = ScriptableObject.CreateInstance<RPGObjectsAsset>();
            if (RemoteSettings.HasKey("weaponCount"))
            {
                int count = RemoteSettings.GetInt("weaponCount", 0);
                asset._weapons = new WeaponAssetParameters[count];
                for (int i = 0; i < count; i++)
                {
                    string serialized = RemoteSettings.GetString("weapon" + i);
                    asset._weapons[i] = new WeaponAssetParameters(serialized);
                }
            }
            else
            {
                // With no remote weapon list, the current array is shared with the new asset, not
                // copied.
                asset._weapons = _instance._weapons;
            }
            if (RemoteSettings.HasKey("clothCount"))
            {
                int count = RemoteSettings.GetInt("clothCount", 0);
                asset._clothes = new ClothAssetParameters[count];
                for (int i = 0; i < count; i++)
                {
                    string serialized = RemoteSettings.GetString("cloth" + i);
                    asset._clothes[i] = new ClothAssetParameters(serialized);
                }
            }
            else
            {
                asset._clothes = _instance._clothes;
            }
            if (RemoteSettings.HasKey("npcCount"))
            {
                int count = RemoteSettings.GetInt("npcCount", 0);
                asset._npcs = new NPCAssetParameters[count];
                for (int i = 0; i < count; i++)
                {
                    string serialized = RemoteSettings.GetString("npc" + i);
                    asset._npcs[i] = new NPCAssetParameters(serialized);
                }
            }
            else
            {
                asset._npcs = _instance._npcs;
            }

            _instance = asset;
        }

        public WeaponAssetParameters[] Weapons => _weapons;
        public ClothAssetParameters[] Clothes => _clothes;
        public NPCAssetParameters[] Npcs => _npcs;

        public int GetWeaponsCount()
        {
            return _weapons.Length;
        }
        public int GetClothesCount()
        {
            return _clothes.Length;
        }
        public int GetWeaponsCount(WeaponType type)
        {
            int count = 0;
            foreach (WeaponAssetParameters parameters in _weapons)
            {
                if (parameters.Type == type)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Indexes _weapons directly, so an out-of-range number throws. Each call returns a new
        /// Weapon at the origin.
        /// </summary>
        public Weapon GetWeapon(int num)
        {
            return new Weapon(Vector3.zero, new Quaternion()
                , _weapons[num].Type
                , _weapons[num].ModelAppierance
                , _weapons[num].Length
                , _weapons[num].Mass);
        }
        /// <summary>
        /// The argument is used as an array index into _clothes, not matched against
        /// ModelAppierance.
        /// </summary>
        public ClothArmor GetCloth(int modelAppierance)
        {
            return new ClothArmor(Vector3.zero, new Quaternion()
                , _clothes[modelAppierance].ArmorPower
                , _clothes[modelAppierance].ModelAppierance
                , _clothes[modelAppierance].Mass);
        }
        /// <summary>
        /// Builds one fresh object per weapon entry and then per cloth entry, in array order; NPC
        /// entries are not included.
        /// </summary>
        public RPGGameObject[] GetAll()
        {
            List<RPGGameObject> rpgGameObjects = new List<RPGGameObject>();
            for(int i=0;i<_weapons.Length;i++)
                rpgGameObjects.Add(GetWeapon(i));
            for (int i = 0; i < _clothes.Length; i++)
                rpgGameObjects.Add(GetCloth(i));
            return rpgGameObjects.ToArray();
        }

        /// <summary>
        /// Returns the entry at the given 0-based position among weapons of this type only: with
        /// types [oneHand, shield, oneHand], (1, oneHand) gives the third entry. Returns null when
        /// there are not enough weapons of that type.
        /// </summary>
        public Weapon GetWeapon(int modelAppierance, WeaponType type)
        {
            int count = 0;
            foreach (WeaponAssetParameters parameters in _weapons)
            {
                if (parameters.Type == type)
                {
                    if (count == modelAppierance)
                    {
                        return new Weapon(Vector3.zero, new Quaternion()
                            , parameters.Type
                            , parameters.ModelAppierance
                            , parameters.Length
                            , parameters.Mass);
                    }
                    count++;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns one character per NPC entry whose level and fraction both match exactly, or an
        /// empty array when none do.
        /// </summary>
        public HumanCharacter[] GetNPCs(int level, int fraction)
        {
            List<HumanCharacter> humans = new List<HumanCharacter>();
            foreach(NPCAssetParameters parameters in _npcs)
            {
                if (parameters.Level == level && parameters.Fraction == fraction)
                    humans.Add(parameters.GetHuman(-1));
            }
            return humans.ToArray();
        }

        public HumanCharacter GetRandomGeneratedNPC(int level, int fraction)
        {
            // Appearance is an integer from 0 to 4, since the upper bound is exclusive.
            HumanCharacter human = new HumanCharacter(Vector3.zero, new Quaternion(), UnityEngine.Random.Range(0,5));
            ClothArmor armor=null;
            Weapon weapon = null;
            Weapon shiled = null;
            Weapon twoHandsWeapon = null;

            if (level > 2)
            {
                // Armor is given only above level 2. The index picks a tier from level / 4,
                // clamped to 0..2, within a block of three per fraction: level 9 and fraction 2
                // give 2 + 3 = 5. GetCloth throws if that index is out of range.
                armor = GetCloth(Mathf.Clamp(level / 4, 0, 2) + (fraction - 1) * 3);
            }
            // Takes the seventh one-hand weapon and, for fraction f, the shield at position (f -
            // 1) * 3 among shields. Either is null if too few exist and is then skipped.
            weapon = GetWeapon(6, WeaponType.oneHand);
            shiled = GetWeapon((fraction - 1) * 3, WeaponType.shield);

            if (armor != null)
                human.ClosedOnHuman.TryCarryObject(CarringType.onBody, armor);
            if (weapon != null)
                human.ClosedOnHuman.TryCarryObject(CarringType.inRightHand, weapon);
            if (shiled != null)
                human.ClosedOnHuman.TryCarryObject(CarringType.inLeftHand, shiled);
            if (twoHandsWeapon != null)
                human.ClosedOnHuman.TryCarryObject(CarringType.inBothHands, twoHandsWeapon);

            return human;
        }

    }


    [Serializable]
    public struct WeaponAssetParameters
    {
        [SerializeField]
        private WeaponType _type;
        [SerializeField]
        private int _modelAppierance;
        [SerializeField]
        private float _mass;
        [SerializeField]
        private float _length;

        /// <summary>
        /// Fields are positional: type as an int, then appearance, mass and length. Floats use the
        /// invariant culture, so a decimal point parses the same in every locale; "1|3|2.5|0.9"
        /// gives type 1, appearance 3, mass 2.5 and length 0.9. Too few parts throw
        /// IndexOutOfRangeException, and malformed numbers throw FormatException.
        /// </summary>
        public WeaponAssetParameters(string serialized)
        {
            string[] subStrings = serialized.Split('|');
            _type = (WeaponType)int.Parse(subStrings[0]);
            _modelAppierance = int.Parse(subStrings[1]);
            _mass = float.Parse(subStrings[2], System.Globalization.CultureInfo.InvariantCulture);
            _length = float.Parse(subStrings[3], System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes in the same order and culture the constructor reads, so the result round-trips.
        /// </summary>
        public string Serialize()
        {
            return ((int)_type) + "|" + _modelAppierance + "|" + _mass.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" + _length.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public WeaponType Type => _type;
        public int ModelAppierance => _modelAppierance;
        public float Mass => _mass;
        public float Length => _length;
    }

    [Serializable]
    public struct ClothAssetParameters
    {
        [SerializeField]
        private int _modelAppierance;
        [SerializeField]
        private float _mass;
        [SerializeField]
        private float _armorPower;


        /// <summary>
        /// Uses the same pipe format with three parts: appearance, mass and armor power.
        /// </summary>
        public ClothAssetParameters(string serialized)
        {
            string[] subStrings = serialized.Split('|');
            _modelAppierance = int.Parse(subStrings[0]);
            _mass = float.Parse(subStrings[1], System.Globalization.CultureInfo.InvariantCulture);
            _armorPower = float.Parse(subStrings[2], System.Globalization.CultureInfo.InvariantCulture);
        }

        public string Serialize()
        {
            return _modelAppierance + "|" + _mass.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" + _armorPower.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public int ModelAppierance => _modelAppierance;
        public float Mass => _mass;
        public float ArmorPower => _armorPower;
    }
} 
