/*
 * Applies the saved quality level at start and again whenever the saved value changes. A negative
 * value means the level is chosen automatically from the hardware.
 */
using UnityEngine;

public class QualityAutoSetter : MonoBehaviour
{
    private void Start()
    {
        QualitySettingsParam.OnQualityChanged += OnQualityChanged;
        OnQualityChanged(QualitySettingsParam.SavedQualitySetting);
    }

    private void OnDestroy()
    {
        QualitySettingsParam.OnQualityChanged -= OnQualityChanged;
    }

    private void OnQualityChanged(int index)
    {
        // Values below −1 are clamped to −1, and any negative result falls through to AutoSet.
        index = Mathf.Clamp(index, -1, QualitySettings.names.Length);
        if (index >= 0)
        {
            QualitySettings.SetQualityLevel(index);
        }
        else
        {
            AutoSet();
        }
    }

    private void AutoSet()
    {
        // Levels are chosen by hardware: under 1000 MB of memory → 0, fewer than 4 cores → 1,
        // fewer than 6 cores → 2, otherwise 3. Short level lists cap the result; for example, 8
        // cores with 3 levels → 2.
        if (SystemInfo.systemMemorySize < 1000 || QualitySettings.names.Length == 1)
        {
            QualitySettings.SetQualityLevel(0);
        }
        else if (SystemInfo.processorCount < 4 || QualitySettings.names.Length == 2)
        {
            QualitySettings.SetQualityLevel(1);
        }
        else if (SystemInfo.processorCount < 6 || QualitySettings.names.Length == 3)
        {
            QualitySettings.SetQualityLevel(2);
        }
        else
        {
            QualitySettings.SetQualityLevel(3);
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iPhone the highest defined level overrides the hardware-based choice.
            QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
        }

        // Storing the result raises OnQualityChanged, which calls back with a non-negative index
        // and sets the same level again.
        QualitySettingsParam.SavedQualitySetting = QualitySettings.GetQualityLevel();
    }
}
