/*
 * Holds a public Transform reference, swordPrefub, assignable on the component.
 */
using UnityEngine;

public class InitSwordInHand : MonoBehaviour {
    public Transform swordPrefub;

	void Start () {
        
	}
	
	void Update () {
	
	}
}
