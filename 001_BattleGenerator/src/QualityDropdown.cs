/*
 * Fills the dropdown with a localized label for each quality level and selects the saved one.
 * ChangeValue stores a new choice, which listeners then apply.
 */
using UnityEngine;
using UnityEngine.UI;

public class QualityDropdown : MonoBehaviour
{
    void Start()
    {
        var dropdown = GetComponent<Dropdown>();
        foreach (var name in QualitySettings.names)
        {
            // The localization key is the level name followed by "Quality".
            dropdown.options.Add(new Dropdown.OptionData(XLocalization.Get(name + "Quality")));
        }
        dropdown.value = QualitySettingsParam.SavedQualitySetting;
        dropdown.RefreshShownValue();
    }

    public void ChangeValue(int id)
    {
        QualitySettingsParam.SavedQualitySetting = id;
    }
}
