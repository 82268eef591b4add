/*
 * Settings-side consent control. Objects in HideIfNotGdpr are hidden for players stored as
 * NotEuCountry. Withdraw stores Rejected and reloads the main menu, so the next consent check
 * treats the player as not yet consenting.
 */
using UnityEngine;

public class GdprWithdraw : MonoBehaviour {
    public GameObject[] HideIfNotGdpr;

	void Start () {
	    if (PlayerPrefs.GetInt("GdprState") == (int)GdprState.NotEuCountry)
        {
            foreach (var hide in HideIfNotGdpr)
                hide.SetActive(false);
        }
	}

    public void Withdraw()
    {
        PlayerPrefs.SetInt("GdprState", (int)GdprState.Rejected);
        SceneSwitcher.SwitchScene(Scene.MainMenu);
    }

    public void OpenPrivacyPolicy()
    {
        Application.OpenURL("http://privacy.example/PrivacyPolicy.pdf");
    }
}
