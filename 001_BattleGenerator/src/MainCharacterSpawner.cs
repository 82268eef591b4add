using DZ_RPG_Engine;
using UnityEngine;

// Spawns a character matching the character that the player has configured through the character customization
// into the scene, facing away from the camera.
public class MainCharacterSpawner : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        StaticCharacterCustomizator.LoadCharOnScene(transform.position, transform.rotation);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
