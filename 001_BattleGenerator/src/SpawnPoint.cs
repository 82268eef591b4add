/*
 * Spawns _count human characters at Start for this point's fraction, each placed near the point,
 * possibly given back armor, and scaled slightly at random.
 */
using UnityEngine;
using DZ_RPG_Engine;

public class SpawnPoint : MonoBehaviour
{
    [SerializeField]
    private bool _controlledByUser = false;
    [SerializeField]
    private int _fraction = 1;
    [SerializeField]
    private int _count = 2;
    public int Fraction
    {
        get { return _fraction; }
    }
    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < _count; i++)
        {
            // The integer Random.Range excludes its upper bound, so this argument is 0 to 4.
            Spawn(new HumanCharacter(transform.position, transform.rotation, Random.Range(0, 5), 10, 80));
        }
    }
    public void Spawn(HumanCharacter humanData)
    {
        humanData.FractionMask = _fraction;
        // Integer offsets, from -3 to 2 on both x and z.
        humanData.Position = transform.position + new Vector3(Random.Range(-3, 3), 0, Random.Range(-3, 3));
        humanData.Orientation = transform.rotation;
        // About 90% of characters get armor. Of those, about 34% take the 0.5 armor, 44% the 0.3
        // armor and 22% the 0.7 armor, and fraction 2 shifts each armor's integer argument by 3.
        if (Random.value > 0.1f)
        {
            var type = 0;

            if (humanData.FractionMask == 2)
            {
                type = 3;
            }

            if (Random.value > 0.66f)
            {
                humanData.ClosedOnHuman.TryCarryObject(CarringType.BackRight, new ClothArmor(Vector3.zero, new Quaternion(), 0.5f, 1 + type, 5));
            }
            else
            {
                if (Random.value > 0.33f)
                {
                    humanData.ClosedOnHuman.TryCarryObject(CarringType.BackRight, new ClothArmor(Vector3.zero, new Quaternion(), 0.3f, 0 + type, 5));
                }
                else
                {
                    humanData.ClosedOnHuman.TryCarryObject(CarringType.BackRight, new ClothArmor(Vector3.zero, new Quaternion(), 0.7f, 2 + type, 5));
                }
            }

        }
        // Scales the parent of the spawned transform by a factor from 0.95 to 1.05.
        AdapterRPGtoTPC.SpawnerRPGObjects.Spawn(humanData).ObjTransform.parent.localScale = Vector3.one * Random.Range(0.95f, 1.05f);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
