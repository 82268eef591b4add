using System.Collections.Generic;
using PlayFab.ClientModels;

/// <summary>
/// What CloudSaver stores in and reads back from the player's cloud data.
/// </summary>
public interface ICloudSaverAdapter
{
    Dictionary<string, string> GetDataToSave();

    void OnDataLoaded(Dictionary<string, UserDataRecord> data);
}
