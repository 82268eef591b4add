/*
 * Drops the cached GameData when this object is destroyed, so the next access reloads from the
 * save file; the private Save writes the current state to disk.
 */
using UnityEngine;
using DZ_RPG_Engine;

public class SerialTest : MonoBehaviour {

    void Start () {
        
    }

    private void OnDestroy()
    {
        GameData.Unload();
    }

    void Save()
    {
        GameData.GetGameData().Save();
    }
}
