/*
 * A serializable pair of fear and respect values, both defaulting to zero and held by value as a
 * struct.
 */
using UnityEngine;
namespace DZ_RPG_Engine
{
    [System.Serializable]
    public struct Attitude
    {
        private float _fear;
        private float _respect;

        public Attitude(float fear = 0, float respect=0)
        {
            _fear = fear;
            _respect = respect;
        }

        public float Fear { get => _fear; set => _fear = value; }
        public float Respect { get => _respect; set => _respect = value; }
    }
}
