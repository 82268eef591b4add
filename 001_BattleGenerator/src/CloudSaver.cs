/*
 * Syncs game data with PlayFab for the player logged in with the Game Center local user id. Static
 * methods forward to one private instance, and LoadData and SaveData do nothing until Initialize
 * succeeds and sets the adapter. Loads pass the server fields to the adapter. Saves send only
 * fields whose value hash differs from the last one saved, ten keys per request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Security.Cryptography;
using System.Text;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.DataModels;

public class CloudSaver
{
    private const string _prefsDataVersionKey = "PlayFabDataVersion";

    private static readonly CloudSaver _instance;

    /// <summary>
    /// Minimum unscaled seconds between saves, 0.5 by default; a SaveData call inside that window
    /// is dropped, not deferred.
    /// </summary>
    public static float SaveTimeout { get; set; }

    private bool _isConnected;
    private ICloudSaverAdapter _adapter;

    static CloudSaver()
    {
        _instance = new CloudSaver();
        SaveTimeout = 0.5f;
    }

    /// <summary>
    /// Starts at negative infinity so the first save is never throttled.
    /// </summary>
    private float _lastSavedTime = float.NegativeInfinity;

    public static void Initialize(ICloudSaverAdapter adapter, Action onSuccess, Action<PlayFabError> onFail = null)
    {
        _instance.InitializePrivate(adapter, onSuccess, onFail);
    }

    public static void LoadData(Action onFinished)
    {
        _instance.LoadDataPrivate(onFinished);
    }

    public static void SaveData()
    {
        _instance.SaveDataPrivate();
    }

    private void InitializePrivate(ICloudSaverAdapter adapter, Action onSuccess, Action<PlayFabError> onFail)
    {
        // A repeated Initialize after a successful login makes no request and keeps the first
        // adapter.
        if (_isConnected)
        {
            Debug.LogWarning("[CloudSaver] Trying to login second time");
            onSuccess();
            return;
        }

        // The Game Center local user id is the login key, and CreateAccount lets PlayFab create an
        // account for it on first login.
        var request = new LoginWithGameCenterRequest
        {
            PlayerId = Social.localUser.id,
            CreateAccount = true
        };

        PlayFabClientAPI.LoginWithGameCenter(request, result =>
            {
                Debug.Log("[CloudSaver] Connected to PlayFab");
                _isConnected = true;
                _adapter = adapter;
                onSuccess();
            }, error =>
            {
                Debug.Log("[CloudSaver] Got error connecting to PlayFab:");
                Debug.Log(error.GenerateErrorReport());
                onFail?.Invoke(error);
            }
        );
    }

    private void LoadDataPrivate(Action onFinished)
    {
        if (!_isConnected)
        {
            return;
        }

        // With Keys null all user data is requested, and the locally stored data version asks
        // PlayFab to skip sending data that has not changed since that version.
        var request = new GetUserDataRequest
        {
            Keys = null,
            IfChangedFromDataVersion = (uint)PlayerPrefs.GetInt(_prefsDataVersionKey),
        };

        PlayFabClientAPI.GetUserData(request, result =>
        {
            // The new version is stored before the adapter runs, so the next load compares against
            // it.
            PlayerPrefs.SetInt(_prefsDataVersionKey, (int)result.DataVersion);
            Debug.Log("[CloudSaver] Loaded user data version " + result.DataVersion);
            _adapter.OnDataLoaded(result.Data);
            onFinished();
        }, error =>
        {
            Debug.Log("[CloudSaver] Got error retrieving user data:");
            Debug.Log(error.GenerateErrorReport());
            // Errors still call onFinished, so the caller continues with local data.
            onFinished();
        });
    }

    private void SaveDataPrivate()
    {
        if (!_isConnected)
        {
            return;
        }

        if (Time.unscaledTime - _lastSavedTime < SaveTimeout)
        {
            return;
        }

        _lastSavedTime = Time.unscaledTime;

        var dataToSave = _adapter.GetDataToSave()
                .Where(f => IsFieldChanged(f.Key, f.Value))
                .ToDictionary(p => p.Key, p => p.Value);

        // Each pass moves up to ten entries into its own request; for example, 23 changed fields
        // become requests of 10, 10 and 3, sent without waiting for replies.
        while (dataToSave.Any())
        {
            var dataPart = new Dictionary<string, string>();

            foreach (var keyValuePair in dataToSave.Take(10))
            {
                dataPart.Add(keyValuePair.Key, keyValuePair.Value);
            }
            
            foreach (var key in dataPart.Keys)
            {
                dataToSave.Remove(key);
            }

            var request = new UpdateUserDataRequest()
            {
                Permission = UserDataPermission.Private,
                Data = dataPart
            };

            PlayFabClientAPI.UpdateUserData(request, result =>
            {
                PlayerPrefs.SetInt(_prefsDataVersionKey, (int)result.DataVersion);
                Debug.LogFormat("[CloudSaver] Saved {0} fields of user data version {1}", dataPart.Count, result.DataVersion);
                // Hashes are recorded only on success, so fields of a failed request still count
                // as changed on the next save.
                foreach (var p in dataPart)
                {
                    SetFieldSavedValue(p.Key, p.Value);
                }
            }, error =>
            {
                Debug.Log("[CloudSaver] Got error saving user data:");
                Debug.Log(error.GenerateErrorReport());
            });
        }
    }

    private static bool IsFieldChanged(string field, string value)
    {
        // Compares the Base64 MD5 of the UTF-8 value with the hash kept in PlayerPrefs under
        // "PfHash" plus the field name; a field with no stored hash counts as changed.
        using (var md5 = MD5.Create())
        {
            md5.Initialize();
            md5.ComputeHash(Encoding.UTF8.GetBytes(value));
            string hash = Convert.ToBase64String(md5.Hash);
            string savedHash = PlayerPrefs.GetString("PfHash" + field, string.Empty);
            return hash != savedHash;
        }
    }

    private static void SetFieldSavedValue(string field, string value)
    {
        using (var md5 = MD5.Create())
        {
            md5.Initialize();
            md5.ComputeHash(Encoding.UTF8.GetBytes(value));
            string hash = Convert.ToBase64String(md5.Hash);
            PlayerPrefs.SetString("PfHash" + field, hash);
        }
    }
}
