using UnityEngine;

public class VisibleByPlatform : MonoBehaviour{

	public RuntimePlatform[] platforms;

	// Use this for initialization
	void Start ()
	{
	    foreach (var scriptPlatform in platforms)
	    {
	        if (scriptPlatform == Application.platform) return;
	    }

	    gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    
}
