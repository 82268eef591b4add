// Stand-in for Unity's UnityEngine.AI.NavMesh, NavMeshPath, NavMeshHit and NavMeshPathStatus (not Unity's code):
// the navigation mesh is taken as flat open ground, so every point is on it and every path is a straight line.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public class NavMeshPath
    {
        private Vector3[] _corners = new Vector3[0];

        public NavMeshPath()
        {
        }

        public Vector3[] corners
        {
            get { return (Vector3[])_corners.Clone(); }
        }

        public NavMeshPathStatus status { get; private set; } = NavMeshPathStatus.PathInvalid;

        internal void SetStraight(Vector3 from, Vector3 to)
        {
            _corners = new[] { from, to };
            status = NavMeshPathStatus.PathComplete;
        }
    }

    public static class NavMesh
    {

        // The source point itself is on the mesh.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, hit = true };
            return true;
        }

        // A straight path from sourcePosition to targetPosition.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }
    }
}
