/*
 * Marks a box region with its own music tracks and keeps a static list of enabled zones for
 * MusicByZoneController to search. OnEnable adds a zone to the list and OnDisable removes it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DZ_TPCEffectSystem
{
    public class MusicZone : MonoBehaviour
    {
        [SerializeField] AudioClip[] _musicTracks;


        static private List<MusicZone> _musicZones = new List<MusicZone>();

        public AudioClip[] MusicTracks => _musicTracks;
        public static List<MusicZone> Zones => _musicZones;

        public bool IsActiveZone(Vector3 point)
        {
            // The box is the unit cube around the transform, moved, rotated and scaled with it. A
            // point is inside only when each local coordinate lies strictly between -0.5 and 0.5,
            // so a scale of 10 gives a box 10 units wide.
            Vector3 localPoint = transform.InverseTransformPoint(point);
            if (localPoint.x < 0.5f && localPoint.x > -0.5f && localPoint.y < 0.5f && localPoint.y > -0.5f && localPoint.z < 0.5f && localPoint.z > -0.5f)
            {
                return true;
            }
            return false;
        }

        private void OnEnable()
        {
            Zones.Add(this);
        }

        private void OnDisable()
        {
            Zones.Remove(this);
        }
    }
}
