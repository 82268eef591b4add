/*
 * Gives each Rigidbody on this object or its children, such as ragdoll bones, its own
 * AddGlobalGravityEffect at Start, skipping bodies that already carry one.
 */
using UnityEngine;

public class AddGlobalGravityOnRagdoll : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Rigidbody[] _bodys = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody b in _bodys)
        {
            if (b.gameObject.GetComponent<AddGlobalGravityEffect>() == null)
            {
                b.gameObject.AddComponent<AddGlobalGravityEffect>();
            }
        }
    }
}
