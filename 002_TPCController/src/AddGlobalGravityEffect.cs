/*
 * Replaces Unity's built-in gravity on this object's Rigidbody with GlobalGravity's summed field,
 * applied each physics step as an acceleration so that mass does not change the pull.
 */
using UnityEngine;

public class AddGlobalGravityEffect : MonoBehaviour
{
    private Rigidbody _rigidbody;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        // The Rigidbody is looked up lazily and gravity is switched off once it is found; the step
        // that finds it applies no force.
        if (_rigidbody == null)
        {
            if (GetComponent<Rigidbody>())
            {
                _rigidbody = GetComponent<Rigidbody>();
                _rigidbody.useGravity = false;
            }
        }
        else 
            _rigidbody.AddForce(
                    GlobalGravity.GetGravity(transform.position),
                    ForceMode.Acceleration
                );
    }
}
