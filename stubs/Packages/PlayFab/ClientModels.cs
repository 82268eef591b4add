// Stand-in for the request/result models of PlayFab's client SDK (PlayFab is a sign-in and data
// server, not rebuilt): only the models and members the game uses, answered by PlayFabClientAPI's
// local store.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public enum UserDataPermission
    {
        Private,
    }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
        public UserDataPermission? Permission;
    }

    public class LoginWithGameCenterRequest
    {
        public string PlayerId;
        public bool? CreateAccount;
    }

    public class LoginResult
    {
        public string PlayFabId;
    }

    public class GetUserDataRequest
    {
        public List<string> Keys;
        public uint? IfChangedFromDataVersion;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
        public uint DataVersion;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult
    {
        public uint DataVersion;
    }

    public class CatalogItem
    {
        public string DisplayName;
        public string Description;
    }

    public class GetCatalogItemsResult
    {
        public List<CatalogItem> Catalog;
    }
}

namespace PlayFab.DataModels
{
    // The game only names this namespace in `using` lines; this keeps the namespace in existence.
    internal static class DataModelsNamespace
    {
    }
}
