/*
 * Defines the base data for world objects and a human character built on it. RPGGameObject stores
 * position and rotation as plain floats, tracks who carries it, and computes mass including
 * contained objects. Subclasses set appearance and carry slot types through protected fields.
 * HumanCharacter adds health, satiety and endurance, whose setters are linked: raising endurance
 * costs satiety, and satiety below zero costs health. Its Update refills endurance in bursts from
 * a time-based accumulator.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace DZ_RPG_Engine
{
    [Serializable]
    public class RPGGameObject
    {
        protected int _appearance;

        /// <summary>
        /// Back-reference set by CarredByHumanObjects. Like the container links, it is left out of
        /// serialization and is not restored when loading.
        /// </summary>
        [NonSerialized] private RPGGameObject _carredBy;

        private int _uniqID;
        private float _sizeConditionForContainer;
        private float _massConditionForContainer;
        [NonSerialized] private RPGGameObject _inOtherContainer;

        private float _posX;
        private float _posY;
        private float _posZ;

        private float _rotX;
        private float _rotY;
        private float _rotZ;

        protected CarringType[] _carringTypes = new CarringType[0];
        private CarringType[] _avalibleCarringTypes = new CarringType[0];

        private float _size = 1;
        private float _mass = 1;

        [NonSerialized] private List<RPGGameObject> _allContainedObjects = new List<RPGGameObject>();


        public RPGGameObject(Vector3 position, Quaternion orientation, float mass)
        {
            Position = position;
            Orientation = orientation;
            _mass = mass;
        }

        public int Appearance => _appearance;
        public CarringType[] CarringTypes => _carringTypes;
        public CarringType[] AvalibleCarringTypes => _avalibleCarringTypes;

        public RPGGameObject CarredBy { get => _carredBy; set => _carredBy = value; }
        public float Size => _size;

        /// <summary>
        /// Adds the mass of every contained object recursively, so a crate of 5 holding items of 2
        /// and 3 weighs 10. The list is NonSerialized and may be null after a deserialization that
        /// skips its initializer, hence the check.
        /// </summary>
        public float Mass
        {
            get
            {
                float m = _mass;
                if (_allContainedObjects != null)
                {
                    foreach (RPGGameObject obj in _allContainedObjects)
                    {
                        m += obj.Mass;
                    }
                }
                return m;
            }
        }
        public RPGGameObject InOtherContainer { get => _inOtherContainer; set => _inOtherContainer = value; }
        public Vector3 Position { get => new Vector3(_posX, _posY, _posZ); set { _posX = value.x; _posY = value.y; _posZ = value.z; } }
        /// <summary>
        /// Stored as Euler angles in degrees. Reading rebuilds the quaternion, which describes the
        /// same rotation even if the stored angles differ from the ones given.
        /// </summary>
        public Quaternion Orientation { get => Quaternion.Euler(_rotX, _rotY, _rotZ); set { Vector3 vect = value.eulerAngles; _rotX = vect.x; _rotY = vect.y; _rotZ = vect.z; } }

        /// <summary>
        /// Base objects take no damage and return 0.
        /// </summary>
        public virtual float SetDamage(RPGGameObject source, float damage, float attackAngle)
        {
            return 0;
        }

        public virtual void Update(float deltaTime)
        {
        }
    }

    [Serializable]
    public class ClothArmor : RPGGameObject
    {
        private float _armorPower = 0.5f;

        public float ArmorPower => _armorPower;

        /// <param name="armorPower">[0...1]</param>
        public ClothArmor(Vector3 position, Quaternion orientation, float armorPower = 0.5f, int appearance=0, float mass = 5f) : base(position, orientation, mass)
        {
            _armorPower = armorPower;
            _appearance = appearance;
            _carringTypes = new CarringType[] { CarringType.onBody };
        }
    }

    [Serializable]
    public class HumanCharacter : RPGGameObject
    {
        private int _fractionMask;

        private float _currentHealth = 10;
        private float _maxHealth = 10;
        private float _currentSatiety = 10;
        /// <summary>
        /// Infinite, so the satiety clamp only bounds it from below at 0.
        /// </summary>
        private float _maxSatiety = Single.PositiveInfinity;
        private float _maxSterngth = 10;
        private float _currentEndurence = 30;
        private float _maxEndurence = 10;

        private float _abilityOneHandSword = 0.1f;
        private float _abilityTwoHandSword = 0.1f;
        private float _abilityBlockAttack = 0.1f;
        private float _abilityArcher = 0.1f;
        private float _abilityCrossbow = 0.1f;

        private CarredByHumanObjects _closedOnHuman;

        private string _name = "unnamed";

        private Memory _memory = new Memory();

        [NonSerialized] private float _endurGenerateInterval;
        private bool _controlledByPlayer;

        private int _aiLevelMask = 65535;
        /// <summary>
        /// Unity's integer Range excludes the upper bound, so this starts at -2 or -1 and slightly
        /// delays the first endurance refill.
        /// </summary>
        [NonSerialized] private float _endurAccumulation = UnityEngine.Random.Range(-2, 0);

        public HumanCharacter(Vector3 position, Quaternion orientation, float health = 10, float mass = 80) : base(position, orientation, mass)
        {
            _maxHealth = health;
            _currentHealth = _maxHealth;

            _closedOnHuman = new CarredByHumanObjects(this);
        }

        public HumanCharacter(Vector3 position, Quaternion orientation, int appearance, float health = 10, float mass = 80) : base(position, orientation, mass)
        {
            _maxHealth = health;
            _currentHealth = _maxHealth;

            _closedOnHuman = new CarredByHumanObjects(this);

            _appearance = appearance;
        }

        public float CurrentHealth { get { return _currentHealth; } set { _currentHealth = value; } }
        public float MaxHealth { get { return _maxHealth; }set { _maxHealth = value; } }

        /// <summary>
        /// A negative value is first taken out of health, then satiety is clamped to [0, max].
        /// Setting -3 lowers health by 3 and leaves satiety at 0.
        /// </summary>
        public float CurrentSatiety { get { return _currentSatiety; } set { _currentSatiety = value; if (_currentSatiety < 0) CurrentHealth += _currentSatiety; _currentSatiety = Mathf.Clamp(_currentSatiety, 0, _maxSatiety); } }
        public float MaxSterngth { get { return _maxSterngth; }set { _maxSterngth = value; } }

        /// <summary>
        /// Only gains made while below the maximum cost satiety, at one hundredth of the gain:
        /// going from 4 to 9 with max 10 costs 0.05. The stored value is clamped to [-5, max], so
        /// the default start of 30 drops to 10 on the first write.
        /// </summary>
        public float CurrentEndurence { get { return _currentEndurence; } set { if (_currentEndurence < _maxEndurence && _currentEndurence < value) CurrentSatiety -= (value - _currentEndurence) / 100; _currentEndurence = Mathf.Clamp(value, -5, _maxEndurence); } }
        public float MaxEndurence { get { return _maxEndurence; }set { _maxEndurence = value; } }


        public int FractionMask { get { return _fractionMask; }set { _fractionMask = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public CarredByHumanObjects ClosedOnHuman => _closedOnHuman;


        public bool ControlledByPlayer { get => _controlledByPlayer; set => _controlledByPlayer = value; }

        public int AILevelMask { get => _aiLevelMask; set => _aiLevelMask = value; }

        public float EndurAccumulation => _endurAccumulation;


        /// <summary>
        /// Dead characters stop regenerating. The accumulator fills at a tenth of MaxEndurence per
        /// second. Once it exceeds MaxEndurence, it is added whole and reset; with max 10 that is
        /// about 10 points every 10 seconds, and the setter clamps the result to max.
        /// </summary>
        public override void Update(float deltaTime)
        {
            if (CurrentHealth <= 0)
                return;

            _endurAccumulation += deltaTime * (MaxEndurence / 10);
            if (_endurAccumulation > MaxEndurence)
            {
                CurrentEndurence += _endurAccumulation;
                _endurAccumulation = 0;
            }
        }

        public override float SetDamage(RPGGameObject source, float damage, float attackAngle)
        {
            // Subtracts the full damage with no floor, so health can go negative, and returns the
            // amount taken.
            CurrentHealth -= damage;
            return damage;
        }

        private void GenerateHealth(float deltaTime)
        {
            if (CurrentSatiety > 1 && CurrentHealth < _maxHealth)
            {
                CurrentHealth += deltaTime * 0.05f;
                CurrentSatiety -= deltaTime * 0.05f;
            }
        }
    }
}
