/*
 * Every three seconds, finds the music zone holding the main camera and, when the zone changes,
 * plays a random track from it. Zones are tested in MusicZone.Zones order and the last match wins.
 * With no match, _defaultZone is used.
 */
using UnityEngine;

namespace DZ_TPCEffectSystem
{
    public class MusicByZoneController : MonoBehaviour
    {
        [SerializeField] MusicZone _defaultZone;

        AudioSource _audioSource;
        MusicZone _activeZone;

        void Start()
        {
            _audioSource = GetComponent<AudioSource>();
            InvokeRepeating("Check", 0.0f, 3.0f);
        }

        void Check()
        {
            // With no main camera, this tick does nothing and the current music continues.
            if(Camera.main == null)
            {
                return;
            }
            MusicZone zone = _defaultZone;
            foreach (MusicZone musicZone in MusicZone.Zones)
            {
                if (musicZone.IsActiveZone(Camera.main.transform.position))
                {
                    zone = musicZone;
                }
            }
            SetAudioClip(zone);
        }        

        void SetAudioClip(MusicZone zone)
        {
            // Re-entering or staying in the same zone does not restart its track.
            if(_activeZone == zone)
            {
                return;
            }
            _activeZone = zone;
            _audioSource.clip = _activeZone.MusicTracks[Random.Range(0, _activeZone.MusicTracks.Length)];
            _audioSource.Play();
        }
    }
}
