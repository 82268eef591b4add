/*
 * Writes the app version into this object's Text once, at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppVersionShower : MonoBehaviour
{
    void Start()
    {
        GetComponent<Text>().text = "VERSION: " + Application.version;
    }

    void Update()
    {
    }
}
