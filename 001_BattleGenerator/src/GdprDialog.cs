/*
 * Decides at scene start whether to ask for consent. It reads the stored GdprState, which is
 * NotChecked when no key exists, and wires the three outcomes of a GeoCountry component to
 * handlers chosen by that state. It then enables the component so detection runs. An approved
 * country stores NotEuCountry and sets GdprReady on the scene switcher. Otherwise the consent
 * dialog is shown, or a prior state is accepted silently.
 */
using UnityEngine;
using MiniJSON;

public enum GdprState
{
    NotChecked,
    NotEuCountry,
    Accepted,
    Rejected,
}

public class GdprDialog : MonoBehaviour {
    public SceneSwitcher Switcher;
    public GameObject Dialog;

    public void Start ()
    {
        var state = (GdprState)PlayerPrefs.GetInt("GdprState");
        var geo = GetComponent<GeoCountry>();
       
       // Previously accepted players are never asked again. A former non-EU player is asked only
       // when now detected in a GDPR country, and is accepted if detection fails. New or rejected
       // players are asked on any outcome other than approval.
       switch (state)
        {
            case GdprState.Accepted:
                geo.OnCountryApproved += CountryApproved;
                geo.OnGDPRCountryDetected += Accept;
                geo.OnFailedDetectCountry += Accept;
                break;

            case GdprState.NotEuCountry:
                geo.OnCountryApproved += CountryApproved;
                geo.OnGDPRCountryDetected += CountryRejected;
                geo.OnFailedDetectCountry += Accept;
                break;

            case GdprState.NotChecked:
            case GdprState.Rejected:
                geo.OnCountryApproved += CountryApproved;
                geo.OnGDPRCountryDetected += CountryRejected;
                geo.OnFailedDetectCountry += CountryRejected;
                break;
        } 

        geo.enabled = true;
    }

    /// <summary>
    /// Stores Rejected until Accept is called, so leaving while the dialog is open means the player
    /// is asked again on the next start.
    /// </summary>
    void CountryRejected()
    {
        PlayerPrefs.SetInt("GdprState", (int)GdprState.Rejected);
        Dialog.SetActive(true);
    }

    void CountryApproved()
    {
        PlayerPrefs.SetInt("GdprState", (int)GdprState.NotEuCountry);
        Switcher.GdprReady = true;
    }

    public void Accept()
    {
        PlayerPrefs.SetInt("GdprState", (int)GdprState.Accepted);
        Switcher.GdprReady = true;
    }

    public void OpenPrivacyPolicy()
    {
        Application.OpenURL("http://privacy.example/PrivacyPolicy.pdf");
    }
}
