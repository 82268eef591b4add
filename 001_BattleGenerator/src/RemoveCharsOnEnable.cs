using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using AdapterRPGtoTPC;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;

/// <summary>
/// Скрипт, удаляющий с уровня персонажей. Бывает полезен в комиксах, когда требуется удалить персонажей в начале кат-сцены, например.
/// </summary>
public class RemoveCharsOnEnable : MonoBehaviour
{
	void OnEnable()
	{
	    foreach (InteractiveObject item in InteractiveObject.GetAll())
	    {
	        Human human = item as Human;
	        if (human != null) Destroy(human.ObjTransform.root.gameObject);
	    }
    }
    void Update()
	{		
	    
	}	
}
