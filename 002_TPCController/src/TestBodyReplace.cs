using UnityEngine;
using TPC_Controller; 


public class TestBodyReplace : MonoBehaviour
{  

	public SkinnedMeshRenderer newBody;  
	public Transform puppetRoot;   
	// Use this for initialization
	void Start () {  
		CharacterBuilderStatic.ReplaceBodyMesh(this.GetComponent<SkinnedMeshRenderer>(),newBody,true);  
		
	}
	
	// Update is called once per frame
	void Update () {
		
	} 
}
