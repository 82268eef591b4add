/*
 * Caches the quality index stored in PlayerPrefs, where −1 means none. The setter writes the
 * value, caches it and notifies listeners.
 */
using System;
using UnityEngine;

public class QualitySettingsParam
{
    private const string savedParamName = "QualitySettings";

    private static int _savedQualitySetting = -1;
    public static int SavedQualitySetting
    {
        get
        {
            // A negative cache re-reads PlayerPrefs on every get, including after −1 has been set.
            if (_savedQualitySetting < 0)
            {
                _savedQualitySetting = PlayerPrefs.GetInt(savedParamName, -1);
            }
            return _savedQualitySetting;
        }
        set
        {
            PlayerPrefs.SetInt(savedParamName, value);
            _savedQualitySetting = value;
            if (OnQualityChanged != null)
            {
                OnQualityChanged(value);
            }
        }
    }

    public static event Action<int> OnQualityChanged;
}
