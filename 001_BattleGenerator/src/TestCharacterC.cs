/*
 * On start, places the main character at this object's pose. It then equips a random RPG object
 * after one second, and again every two seconds.
 */
using UnityEngine;
using DZ_RPG_Engine;

public class TestCharacterC : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
		StaticCharacterCustomizator.LoadCharOnScene(transform.position, transform.rotation);
        InvokeRepeating("Work", 1, 2);
	}

    void Work()
    {
        var all = RPGObjectsAsset.Instance.GetAll();
        StaticCharacterCustomizator.ClothObject(all[Random.Range(0, all.Length)]);
    }
	
}
