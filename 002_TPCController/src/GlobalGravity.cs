/*
 * Keeps a shared static registry of GravityEffector components and combines them into the gravity
 * at a point: Physics.gravity plus the pull of every effector that reports the point in range. It
 * can also turn a transform to stand against a gravity vector.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalGravity
{
    private static List<GravityEffector> _effectors = new List<GravityEffector>();

    public static List<GravityEffector> Effectors
    {
        get
        {
            return _effectors;
        }
    }

    public static Vector3 GetGravity(Vector3 point)
    {
        Vector3 gravity = Physics.gravity;

        foreach(GravityEffector e in Effectors)
        {
            if(e.EffectOnPoint(point, out Vector3 effect))
            {
                gravity += effect;
            }
        }

        return gravity;
    }

    public static Transform AlignTransformByVector(
        Transform transform, 
        Vector3 vector, 
        float deltaRotationByVector
    )
    {
        // Forward is saved before up is re-pointed. It is then measured in the new local frame,
        // and the transform turns about its new up by that signed angle plus
        // deltaRotationByVector, so the heading is kept.
        Vector3 forwardDir = transform.forward;
        transform.up = -vector.normalized;
        float angleOfRotation = deltaRotationByVector;

        forwardDir = transform.InverseTransformVector(forwardDir);
        forwardDir.y = 0;

        if (forwardDir.x < 0)
        {
            angleOfRotation -= Vector3.Angle(forwardDir, Vector3.forward);
        }
        else
        {
            angleOfRotation += Vector3.Angle(forwardDir, Vector3.forward);
        }

        transform.Rotate(Vector3.up, angleOfRotation, Space.Self);

        return transform;
    }
}
