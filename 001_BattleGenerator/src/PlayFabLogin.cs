/*
 * Keeps a single persistent object that starts the cloud saver initializer and mirrors log lines
 * into an optional UI Text. IsAuthenticated returns false, so the first instance always goes
 * through AuthPlayer, which starts the initializer with false. A later duplicate also starts its
 * own initializer with false before destroying itself. AuthenticationFinished starts it with true
 * only when the received log is exactly "{}".
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class PlayFabLogin : MonoBehaviour
{
    public CloudSaverInitializer CurrentCloudSaverInitializer;
    public Text LogText;
    public static PlayFabLogin instance;

    public void Start()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
            if (!IsAuthenticated())
            {
                AuthPlayer();
            }
            else
            {
                if (CurrentCloudSaverInitializer)
                {
                    CurrentCloudSaverInitializer.StartSaverInitialazer(false);
                }
                else
                {
                    Debug.Log("!!! Not found CurrentCloudSaverInitializer");
                }
            }
        }
        else
        {
            CurrentCloudSaverInitializer.StartSaverInitialazer(false);
            Destroy(this.gameObject);
        }
    }

    public void AuthPlayer()
    {
        CurrentCloudSaverInitializer.StartSaverInitialazer(false);
    }
    public bool IsGameCenterAvailable() { return false; }


    public bool IsAuthenticated() { return false; }

    private void AuthenticationFinished(string log)
    {
        AddLog("Auth Success");
        AddLog(log);

        // An exact "{}" result selects the true path; any other text, including whitespace
        // variants, selects false.
        if (log.Equals("{}"))
        {
            if (CurrentCloudSaverInitializer)
            {
                CurrentCloudSaverInitializer.StartSaverInitialazer(true);
            }
        }
        else if (CurrentCloudSaverInitializer)
        {
            CurrentCloudSaverInitializer.StartSaverInitialazer(false);
        }
    }

    private void GetCatalogHandler(GetCatalogItemsResult result)
    {
        foreach (var item in result.Catalog)
        {
            AddLog(item.DisplayName + " : " + item.Description);
        }
    }

    /// <summary>
    /// Lines accumulate in LogText separated by newlines and are always sent to Debug.Log, even
    /// when no Text is assigned.
    /// </summary>
    private void AddLog(string Text)
    {
        if (LogText)
        {
            LogText.text = LogText.text + "\n" + Text;
        }
        Debug.Log(Text);
    }

}
