/*
 * Builds the character's ability tree. If a prefab is set, its children are instantiated under
 * this object and its empty root is destroyed. Then the `AbilityContainerObject` on this object
 * builds the tree around a fresh `DataTPC` for the given character.
 */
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
                Transform prefabInstance = Instantiate(_abilitysPrefub, transform);
                // Children are copied into an array first, because reparenting while looping over
                // `GetChild(i)` would shift the indices and skip every other child.
                Transform[] children = new Transform[prefabInstance.childCount];
                for (int i = 0; i < prefabInstance.childCount; i++)
                {
                    children[i] = prefabInstance.GetChild(i);
                }
                for (int i = 0; i < children.Length; i++)
                {
                    children[i].SetParent(transform);
                }
                Destroy(prefabInstance.gameObject);
            }
            // Requires an `AbilityContainerObject` on this same GameObject; without one,
            // `GetComponent` returns null and this line throws.
            return GetComponent<AbilityContainerObject>().InitAbility(new DataTPC(character));
        }
    }
}
