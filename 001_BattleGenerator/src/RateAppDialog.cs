/*
 * Drives the rate-app popup; opening, rating and closing each send an analytics event tagged with
 * CurrentProgress. Rate also opens this app's store page through a market URL and sets AppRated,
 * which makes GameEndController stop offering the popup. Rating and closing destroy the popup's
 * parent object.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateAppDialog : MonoBehaviour
{
    public GameObject LayoutStars;

    public Sprite StarActive;

    public Sprite StarInctive;

	void Start ()
    {
        string eventName = "Rating_Open_Story_" + GameData.GetGameData().CurrentProgress;
        MediatorUnityAnalytics.SendEvent(eventName, AnalyticEventOnBtnUp.dictionryForAnalityc);
    }

    public void Rate(int rating)
    {
        string eventName = "Rating_Story_" + GameData.GetGameData().CurrentProgress + "_Mark_" + rating;
        MediatorUnityAnalytics.SendEvent(eventName, AnalyticEventOnBtnUp.dictionryForAnalityc);
        Application.OpenURL("market://details?id=" + Application.identifier);

        Preview(rating);

        PlayerPrefs.SetInt("AppRated", 1);
        Destroy(transform.parent.gameObject);
    }

    /// <summary>
    /// Lights the first rating children in order and dims the rest: rating 3 over five stars
    /// activates the first three.
    /// </summary>
    public void Preview(int rating)
    {
        foreach (Transform go in LayoutStars.transform)
        {
            if(rating-- > 0)
                go.GetComponent<Image>().sprite = StarActive;
            else
                go.GetComponent<Image>().sprite = StarInctive;
        } 
    }

    public void Close()
    {
        string eventName = "Rating_Close_Story_" + GameData.GetGameData().CurrentProgress;
        MediatorUnityAnalytics.SendEvent(eventName, AnalyticEventOnBtnUp.dictionryForAnalityc);
        Destroy(transform.parent.gameObject);
    }
}
