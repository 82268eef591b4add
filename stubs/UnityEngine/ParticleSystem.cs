// Stand-in for Unity's UnityEngine.ParticleSystem and ParticleCollisionEvent (not Unity's code): no
// particles are simulated; collision events are those a host gives for a collided object.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ParticleCollisionEvent
    {
        private Vector3 _intersection;
        private Vector3 _normal;
        private Component _colliderComponent;

        // Host-facing: a particle hit colliderComponent at intersection, with the surface normal.
        public ParticleCollisionEvent(Vector3 intersection, Vector3 normal, Component colliderComponent)
        {
            _intersection = intersection;
            _normal = normal;
            _colliderComponent = colliderComponent;
        }

        public Vector3 intersection
        {
            get { return _intersection; }
        }

        public Vector3 normal
        {
            get { return _normal; }
        }

        public Component colliderComponent
        {
            get { return _colliderComponent; }
        }
    }

    public class ParticleSystem : Component
    {
        private Dictionary<GameObject, List<ParticleCollisionEvent>> _collisionEvents;

        // Fills collisionEvents with this system's events against go and returns their count
        // (none unless a host set some).
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            List<ParticleCollisionEvent> events;
            if (_collisionEvents != null && _collisionEvents.TryGetValue(go, out events))
            {
                collisionEvents.AddRange(events);
            }
            return collisionEvents.Count;
        }

        // Host-facing: the events GetCollisionEvents reports for go (the host then sends the
        // OnParticleCollision(go) message itself).
        public void SetCollisionEventsForHost(GameObject go, params ParticleCollisionEvent[] events)
        {
            if (_collisionEvents == null)
            {
                _collisionEvents = new Dictionary<GameObject, List<ParticleCollisionEvent>>();
            }
            _collisionEvents[go] = new List<ParticleCollisionEvent>(events);
        }
    }
}
