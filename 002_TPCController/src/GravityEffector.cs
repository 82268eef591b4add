/*
 * Registers this object in GlobalGravity while enabled and disabled objects drop out. It pulls any
 * point inside a sphere of _radius toward its own position.
 */
using System.Collections.Generic;
using UnityEngine;

public class GravityEffector : MonoBehaviour
{
    private enum Form
    {
        Sphere,
        Box
    }

    private enum Type
    {
        toDown,
        toCenter
    }

    [SerializeField]
    private float _force = 9f;

    [SerializeField]
    private float _radius = 15f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnEnable()
    {
        GlobalGravity.Effectors.Add(this);
    }

    void OnDisable()
    {
        GlobalGravity.Effectors.Remove(this);
    }

    public bool EffectOnPoint(Vector3 point, out Vector3 gravityEffect)
    {
        // Evaluate distance to point
        Vector3 distance = transform.position - point;

        if(distance.magnitude < _radius)
        {
            // The pull falls with the square of the distance: _force 9 at distance 3 gives 6.67 *
            // 9 / 9 = 6.67, and it grows sharply as the point nears the centre.
            gravityEffect = distance.normalized * ((6.67f * _force) / (distance.magnitude * distance.magnitude));
            return true;
        }
        else
        {
            gravityEffect = Vector3.zero;
            return false;
        }
    }
}
