/*
 * Paints one blood texture onto the object this particle system hits, then destroys its own
 * GameObject. On a collision it sets the decal colour to white and calls UVPaint.Create. It passes
 * the first hit's object, a point one unit out along its normal, this transform's rotation and a
 * random texture from _decals.
 */
using System.Collections.Generic;
using UnityEngine;
using iRobi;

public class BloodUVPaint : MonoBehaviour {
    ParticleSystem m_ParticleSystem;
    [SerializeField] Texture2D[] _decals;
    List<ParticleCollisionEvent> m_CollisionEvents = new List<ParticleCollisionEvent>();
    

    void Start() {
        m_ParticleSystem = GetComponent<ParticleSystem>();
    }

    void Update() {

    }

    private void OnParticleCollision(GameObject other) {
        int numCollisionEvents = m_ParticleSystem.GetCollisionEvents(other, m_CollisionEvents);
        if (m_CollisionEvents.Count > 0) {
            UVPaint.DecalColor(new Color(1f, 1f, 1f, 1f));
            Debug.Log(m_CollisionEvents[0].normal);
            UVPaint.Create(m_CollisionEvents[0].colliderComponent.transform.gameObject, m_CollisionEvents[0].intersection + m_CollisionEvents[0].normal, transform.rotation, _decals[Random.Range(0, _decals.Length)], UVPaint.DecalSize(2.0f));
            
            // Destruction takes effect at the end of the frame, so this emitter paints and then
            // goes away.
            Destroy(gameObject);
        }
    }
}
