/*
 * Spawns a blood decal where this object's particles hit something, fits the decal's mesh to the
 * hit object and destroys it ten seconds later. Start caches the ParticleSystem that
 * OnParticleCollision reads collision events from. BuildDecal then calls DecalBuilder in a fixed
 * order: build for the object, push, create the mesh. CreateMesh takes no arguments, so it depends
 * on what the two earlier calls left in DecalBuilder.
 */
using System.Collections.Generic;
using UnityEngine;

public class BloodDecalsGenerator : MonoBehaviour
{
    ParticleSystem m_ParticleSystem;
    [SerializeField] Transform[] _bloodDecals;
    GameObject [] affectedObjects;
    /// <summary>
    /// Buffer reused on every collision; GetCollisionEvents refills it, so no new list is made per
    /// hit.
    /// </summary>
    List<ParticleCollisionEvent> m_CollisionEvents = new List<ParticleCollisionEvent>();
    void Start()
    {
        m_ParticleSystem = GetComponent<ParticleSystem>();
        // Calls ManualEmit by name, first after 2 seconds and then every 3 seconds.
        InvokeRepeating("ManualEmit", 2.0f, 3.0f);
    }

    void ManualEmit()
    {
    }

    void Update()
    {

    }

    private void OnParticleCollision(GameObject other)
    {
        // Fills the buffer with this system's hits on other and returns how many there are. Only
        // event 0 is used below, so each call spawns at most one decal, however many particles
        // hit.
        int numCollisionEvents = m_ParticleSystem.GetCollisionEvents(other, m_CollisionEvents);
        int i = 0;
        if (numCollisionEvents > 0)
        {
            // Picks a random prefab; the int overload of Random.Range excludes the upper bound, so
            // any index from 0 to Length - 1 can come out.
            var t = Instantiate(_bloodDecals[Random.Range(0, _bloodDecals.Length)]);
            // Scale is set before parenting, and assigning parent keeps the world transform, so
            // the decal keeps a world scale of about 2 on any hit object.
            t.localScale = Vector3.one * 2;
            t.position = m_CollisionEvents[i].intersection;
            // Facing against the surface normal points the decal into the surface. The random spin
            // about that axis keeps repeated decals from looking the same.
            t.forward = -m_CollisionEvents[i].normal;
            t.Rotate(t.forward, Random.Range(0, 360), Space.World);
            t.parent = other.transform;
            var decal = t.GetComponent<Decal>();
            BuildDecal(decal, other);
            Destroy(t.gameObject, 10);
        }
    }

    /// <summary>
    /// Bit test on a layer mask: layer 8 gives 1 &lt;&lt; 8 = 256, so the result is true when bit 8
    /// of mask.value is set.
    /// </summary>
    static bool IsLayerContains(LayerMask mask, int layer)
    {
        return (mask.value & (1 << layer)) != 0;
    }

    private void BuildDecal(Decal decal, GameObject other)
    {
        // Adds a MeshFilter and a renderer where the decal prefab lacks them, so the code below
        // can assign a mesh and material.
        MeshFilter filter = decal.GetComponent<MeshFilter>();
        if (null == filter)
        {
            filter = decal.gameObject.AddComponent<MeshFilter>();
        }
        if (null == decal.GetComponent<Renderer>())
        {
            decal.gameObject.AddComponent<MeshRenderer>();
        }
        decal.GetComponent<Renderer>().material = decal.material;
        // Without a material or a sprite, the mesh is cleared and DecalBuilder is never called.
        if (null == decal.material || null == decal.sprite)
        {
            filter.mesh = null;
            return;
        }

        DecalBuilder.BuildDecalForObject(decal, other);

        DecalBuilder.Push(decal.pushDistance);

        var mesh = DecalBuilder.CreateMesh();
        // A null result leaves whatever mesh the filter already had.
        if (null != mesh)
        {
            mesh.name = "DecalMesh";
            filter.mesh = mesh;
        }
    }

    /// <summary>
    /// Collects enabled MeshRenderers on affectedLayers whose world bounds overlap bounds. It skips
    /// renderers that carry a Decal, so decals are not projected onto other decals.
    /// </summary>
    private static GameObject[] GetAffectedObjects(Bounds bounds, LayerMask affectedLayers)
    {
        var targets = GameObject.FindObjectsOfType<MeshRenderer>();
        List<GameObject> affected = new List<GameObject>();
        foreach (var rend in targets)
        {
            if (!rend.enabled)
            {
                continue;
            }

            if (!IsLayerContains(affectedLayers, rend.gameObject.layer))
            {
                continue;
            }

            if (rend.GetComponent<Decal>() != null)
            {
                continue;
            }
            if (bounds.Intersects(rend.bounds))
            {
                affected.Add(rend.gameObject);
            }
        }

        return affected.ToArray();
    }
}
