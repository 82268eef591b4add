using UnityEngine;

namespace TPC_Controller
{
    public class AbilityInicializer : MonoBehaviour
    {
        [SerializeField]
        Transform _abilitysPrefub;
        

        public TPCAbstractAbility Init(Transform character)
        {
            if (_abilitysPrefub != null)
            {
                Transform h = Instantiate(_abilitysPrefub, transform);
                Transform[] ch = new Transform[h.childCount];
                for (int i = 0; i < h.childCount; i++)
                {
                    ch[i] = h.GetChild(i);
                }
                for (int i = 0; i < ch.Length; i++)
                {
                    ch[i].SetParent(transform);
                }
                Destroy(h.gameObject);
            }
            return GetComponent<AbilityContainerObject>().InitAbility(new DataTPC(character));
        }
    }
}
