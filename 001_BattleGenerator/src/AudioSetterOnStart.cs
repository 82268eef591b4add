/*
 * Applies the saved music and effect levels to the audio mixers at start. Each stored level v (1
 * when no key is saved) becomes -(v-1)^4*80 dB, so 1 gives 0 dB, 0.5 gives -5 dB and 0 gives -80
 * dB.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioSetterOnStart : MonoBehaviour
{
    [SerializeField]
    private AudioMixerGroup _musicMixer;
    [SerializeField]
    private AudioMixerGroup _effectMixer;
    public const string _musicSaveString = "_musicSaveString";
    public const string _effectSaveString = "_effectSaveString";

    void Start()
    {
        _musicMixer.audioMixer.SetFloat("musicVolume", -Mathf.Pow(PlayerPrefs.GetFloat(_musicSaveString, 1) - 1, 4) * 80);
        _effectMixer.audioMixer.SetFloat("effectVolume", -Mathf.Pow(PlayerPrefs.GetFloat(_effectSaveString, 1) - 1, 4) * 80);
    }

    void Update()
    {
    }
}
