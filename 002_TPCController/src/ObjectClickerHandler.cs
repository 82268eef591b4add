using UnityEngine;

public class ObjectClickerHandler : MonoBehaviour  {
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void OnMouseDown()
	{
		Debug.Log("sdlkfklsdnfklndgkl");
	}

	private void OnMouseUp()
	{
	}
}
