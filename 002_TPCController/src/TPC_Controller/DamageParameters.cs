/*
 * Carries one hit: its source, damage and push amounts, direction and impact point. Damage and
 * push can be changed, so BlockInteraction reduces them in place and DamageInteraction clamps
 * negative damage to zero. Source, direction and point are fixed at construction, and push
 * defaults to zero.
 */
using UnityEngine;

using TPC_Controller.DZInteractiveObject;


namespace TPC_Controller
{
    public class DamageParameters
    {
        private InteractiveObject _source;
        private float _valueDamag;
        private float _valuePush;

        /// <summary>
        /// AttackInteraction passes a normalized attacker-to-target direction, which
        /// BlockInteraction compares with the defender's -forward.
        /// </summary>
        private Vector3 _vector;
        private Vector3 _point;

        public DamageParameters(InteractiveObject source, 
                                float valueDamag, 
                                Vector3 vector, 
                                Vector3 point,
                                float valuePush = 0)
        {
            _source = source;
            _valueDamag = valueDamag;
            _valuePush = valuePush;

            _vector = vector;
            _point = point;
        }



        public InteractiveObject Source
        {
            get{return _source;}
        }

        public float ValueDamag
        {
            get{return _valueDamag;}
            set{_valueDamag = value;}
        }
        public float ValuePush
        {
            get{return _valuePush;}
            set{_valuePush = value;}
        }

        public Vector3 Vector
        {
            get{return _vector;}
        }

        public Vector3 Point
        {
            get{return _point;}
        }

    }

}
