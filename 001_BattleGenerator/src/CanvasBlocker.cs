/*
 * Destroys its own GameObject half a second after Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

/// <summary>
/// Временный блок для перестраховки.
/// </summary>
public class CanvasBlocker : MonoBehaviour
{
	void Awake()
	{
		Invoke("OnEnd", 0.5f);
	}

	void OnEnd()
	{
		GameObject.Destroy(gameObject);
	}
}
