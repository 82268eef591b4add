/*
 * Holds a public gravity vector, zero by default, editable on the component.
 */
using UnityEngine;

public class GravitySetter : MonoBehaviour {
    public Vector3 gravity = Vector3.zero;

    void Start () {
	
	}
	
	void Update () {
	
	}
}
