/*
 * Destroys its GameObject _time seconds after Start; the default is one second.
 */
using UnityEngine;

namespace DZ_TPCEffectSystem
{
    public class DestrotroyTime : MonoBehaviour
    {
        [SerializeField] float _time = 1;
        void Start()
        {
            Destroy(gameObject, _time);
        }

        void Update()
        {

        }
    }
}
