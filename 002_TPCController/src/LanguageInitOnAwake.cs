/*
 * Runs Languages.Init in Awake, so the language is set before other objects' Start methods read
 * it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LanguageInitOnAwake : MonoBehaviour {

	#region MonoBehaviour
	
	void Awake () {		
		Languages.Init();
	}
	#endregion	
}
