/*
 * Shows a localized error title and description for a failed rewarded-ad request. In timer mode it
 * adds the time left until InAppsAdReward's cooldown ends and refreshes it every frame. OnClose
 * destroys the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InAppsAdErrorPanel : MonoBehaviour
{
    [SerializeField]
    private Text _errorTitleText;
    [SerializeField]
    private Text _errorDescriptionText;

    private string _description;
    private bool _timer;

    public void SetAdErrorPanel(string title, string description, bool timer = false)
    {
        _errorTitleText.text = XLocalization.Get(title);
        _timer = timer;
        _description = XLocalization.Get(description);
        _errorDescriptionText.text = _description;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The text updates only while the cooldown end is still ahead. For example, 1 h 5 min 9 s
        // left shows the description followed by 01:05:09.
        if (_timer && InAppsAdReward.Instance.BenchmarkTimer >= DateTime.Now)
        {
            TimeSpan delta = InAppsAdReward.Instance.BenchmarkTimer - DateTime.Now;
            _errorDescriptionText.text = String.Format("{0} {1:00}:{2:00}:{3:00}", _description,
                delta.Hours,
                delta.Minutes,
                delta.Seconds);
        }
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
