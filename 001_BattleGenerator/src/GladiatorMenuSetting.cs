/*
 * Backs the settings screen. It loads camera sensitivity, camera angle and the music and effect
 * mute states from PlayerPrefs into the controls, and writes them back on every change. A mute
 * toggle that is on means muted. It stores 0, or 1 when unmuted, under the same keys
 * AudioSetterOnStart reads. It sets the mixer to -80 or 0 dB at once and hides the toggle's image
 * while muted.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;


public class GladiatorMenuSetting : MonoBehaviour
{
    public AudioMixerGroup MusicMixer;
    public AudioMixerGroup EffectMixer;

    public Slider SensitivitySlider;
    public Slider CameraAngleSlider;
    public Toggle MusicToggle;
    public Toggle EffectsToggle;

    const string _sensitivitySaveString = "_sensitivity";
    const string _cameraAngleSaveString = "_cameraAngle";
    const string _musicSaveString = "_musicSaveString";
    const string _effectSaveString = "_effectSaveString";

    void Start()
    {
        SensitivitySlider.value = PlayerPrefs.GetFloat(_sensitivitySaveString, 1);
        CameraAngleSlider.value = PlayerPrefs.GetFloat(_cameraAngleSaveString, 1f);
        // Any stored level under 0.1 counts as muted, so a missing key (default 1) starts unmuted.
        MusicToggle.isOn = PlayerPrefs.GetFloat(_musicSaveString, 1) < 0.1f;
        EffectsToggle.isOn =PlayerPrefs.GetFloat(_effectSaveString, 1) < 0.1f;
        MusicToggle.GetComponent<Image>().enabled = !MusicToggle.isOn;
        EffectsToggle.GetComponent<Image>().enabled = !EffectsToggle.isOn;

        SensitivitySlider.onValueChanged.AddListener(OnValueChange);
        CameraAngleSlider.onValueChanged.AddListener(OnValueChange);

        MusicToggle.onValueChanged.AddListener(OnToggled);
        EffectsToggle.onValueChanged.AddListener(OnToggled);
}
    void OnDestroy()
    {
        SensitivitySlider.onValueChanged.RemoveListener(OnValueChange);
        CameraAngleSlider.onValueChanged.RemoveListener(OnValueChange);
    }
    /// <summary>
    /// Both sliders share this handler, so it saves both values whatever changed. It then updates a
    /// camera offsetter and turner if one is in the scene.
    /// </summary>
    void OnValueChange(float value)
    {
        PlayerPrefs.SetFloat(_sensitivitySaveString, SensitivitySlider.value);
        PlayerPrefs.SetFloat(_cameraAngleSaveString, CameraAngleSlider.value);

        var autoOffseter = FindObjectOfType<TPC_Controller.CameraAutoOffseter>();
        if (autoOffseter != null) autoOffseter.RepositionOffsets();

        var camera = FindObjectOfType<TPC_Controller.CameraTurner>();
        if (camera != null) camera.Sensitivity = SensitivitySlider.value;
    }

    void OnToggled(bool tog)
    {
        PlayerPrefs.SetFloat(_musicSaveString, MusicToggle.isOn ? 0 : 1);
        PlayerPrefs.SetFloat(_effectSaveString, EffectsToggle.isOn ? 0 : 1);

        // Writes the same dB levels that AudioSetterOnStart derives from 0 and 1: -80 and 0.
        MusicMixer.audioMixer.SetFloat("musicVolume", MusicToggle.isOn ? -80 : 0);
        EffectMixer.audioMixer.SetFloat("effectVolume", EffectsToggle.isOn ? -80 : 0);

        MusicToggle.GetComponent<Image>().enabled = !MusicToggle.isOn;
        EffectsToggle.GetComponent<Image>().enabled = !EffectsToggle.isOn;
    }
}
