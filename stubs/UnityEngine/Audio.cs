// Stand-in for Unity's UnityEngine.AudioSource, AudioListener and UnityEngine.Audio.AudioMixer /
// AudioMixerGroup (not Unity's code): no sound is made; sources and mixers keep what is set on them.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [System.NonSerialized] private bool _isPlaying;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        // True after Play with a clip set.
        public bool isPlaying
        {
            get { return _isPlaying; }
        }

        public void Play()
        {
            _isPlaying = m_Clip != null;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private Dictionary<string, float> _values = new Dictionary<string, float>();

        // Keeps the value of the named parameter.
        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        // The value last set for the name; false if none was set.
        public bool GetFloat(string name, out float value)
        {
            return _values.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        [SerializeField] private AudioMixer m_AudioMixer;

        // Settable here so a host can give a group its mixer.
        public AudioMixer audioMixer
        {
            get { return m_AudioMixer; }
            set { m_AudioMixer = value; }
        }
    }
}
