/*
 * Finds Sphere1, turns it -90 degrees about forward in one second, then repeatedly moves it to (2,
 * 0, 7) after one second.
 */
using UnityEngine;

public class TestingRigidbodyCS : MonoBehaviour {

    GameObject ball1;

	void Start () {
        ball1 = GameObject.Find("Sphere1");

        LeanTween.rotateAround(ball1, Vector3.forward, -90.0f, 1.0f);
        LeanTween.move(ball1, new Vector3(2f, 0f, 7f), 1.0f).setDelay(1.0f).setRepeat(-1);

    }
	
	void Update () {
	}
}
