/*
 * At scene start, spawns the saved main character at this object's position and rotation with
 * FractionMask 1 and full health, then tags the head bone that has a Rigidbody as Player.
 */
using UnityEngine;
using UInt = System.UInt16;

public class PlayerSpawnPoint : MonoBehaviour
{
    void Start()
    {
        var humanCharacter = GameData.GetGameData().MainCharacter;

        Spawn(humanCharacter);
    }

    public void Spawn(DZ_RPG_Engine.HumanCharacter humanData)
    {
        // These writes go into the character held by GameData, so they become part of what the
        // next Save stores.
        humanData.FractionMask = 1;
        humanData.Position = this.transform.position;
        humanData.Orientation = this.transform.rotation;

        humanData.CurrentHealth = humanData.MaxHealth;

		var human = AdapterRPGtoTPC.SpawnerRPGObjects.Spawn(humanData);
        // The search starts from the spawned object's parent, and stops at the first head bone
        // with a Rigidbody.
        foreach (Transform t in human.ObjTransform.parent.GetComponentsInChildren<Transform>())
        {
            if ((t.name == "mixamorig:Head") && t.GetComponent<Rigidbody>() != null)
            {
                t.gameObject.tag = "Player";
                break;
            }
        }
    }

    void Update()
    {
    }
}
