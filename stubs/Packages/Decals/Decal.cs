// Stand-in for the decal system's Decal component and DecalBuilder (a mesh-decal asset; not its
// code), written from BloodDecalsGenerator: BuildDecalForObject records the decal and the object
// it is laid on, Push records the distance it is lifted off the surface, CreateMesh hands back a
// new (empty) mesh for the decal built since the last call, or null when none was. Every finished
// build is kept in Built. Cleared on EngineHost.Resetting.
using System.Collections.Generic;
using UnityEngine;

public class Decal : MonoBehaviour
{
    public Material material;
    public Sprite sprite;
    public float pushDistance;
}

public static class DecalBuilder
{
    public class Build
    {
        public Decal Decal;
        public GameObject Target;
        public float Push;
        public Mesh Mesh;
    }

    private static Build _current;

    // Host/test view: every decal mesh built, in order.
    public static readonly List<Build> Built = new List<Build>();

    static DecalBuilder()
    {
        EngineHost.Resetting += () =>
        {
            Built.Clear();
            _current = null;
        };
    }

    public static void BuildDecalForObject(Decal decal, GameObject affectedObject)
    {
        _current = new Build { Decal = decal, Target = affectedObject };
    }

    public static void Push(float distance)
    {
        if (_current != null)
        {
            _current.Push += distance;
        }
    }

    public static Mesh CreateMesh()
    {
        if (_current == null)
        {
            return null;
        }
        _current.Mesh = new Mesh();
        Built.Add(_current);
        _current = null;
        return Built[Built.Count - 1].Mesh;
    }
}
