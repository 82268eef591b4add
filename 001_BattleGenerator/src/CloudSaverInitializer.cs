/*
 * Starts cloud saving on request. It logs in, loads the cloud data, and hooks CloudSaver.SaveData
 * to GameData.OnSaved only after the loaded data has been applied. FinishedLoading turns true
 * after that, or at once when cloud saving is off or login fails.
 */
using System.Security.Cryptography;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.DataModels;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class CloudSaverInitializer : MonoBehaviour
{
    public bool FinishedLoading { get; private set; }

    // Use this for initialization
    public void StartSaverInitialazer(bool needActivateCloudSave = false)
    {
        if (needActivateCloudSave)
        {
            var saverAdapter = new GameDataCloudSaverAdapter();

            CloudSaver.Initialize(saverAdapter, () => { CloudSaver.LoadData(() =>
            {
                GameData.OnSaved += CloudSaver.SaveData;
            FinishedLoading = true;
                
             }); },
        error=> { FinishedLoading = true; 
        });
        }
        else
        {
             FinishedLoading = true;
        }

    }

   
}
