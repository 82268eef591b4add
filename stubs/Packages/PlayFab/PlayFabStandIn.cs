// Stand-in for the PlayFab server (a sign-in and data server, not rebuilt): an in-memory store of
// accounts by Game Center player id, each with its user data and a data version that every
// UpdateUserData raises by one. Requests are answered in order on a later frame by a behaviour on
// a DontDestroyOnLoad GameObject. Host/test hooks: Offline (every request fails), the logged-in
// player, and reading or writing a player's stored data. Cleared on EngineHost.Resetting.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabStandIn
    {
        private class Account
        {
            public string PlayFabId;
            public uint DataVersion;
            public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
        }

        private class Failure : Exception
        {
            public readonly PlayFabError Error;

            public Failure(PlayFabErrorCode code, string message) : base(message)
            {
                Error = new PlayFabError { Error = code, ErrorMessage = message };
            }
        }

        private struct Pending
        {
            public int Frame;
            public Action Run;
        }

        private static readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
        private static readonly Queue<Pending> _pending = new Queue<Pending>();
        private static Runner _runner;

        static PlayFabStandIn()
        {
            EngineHost.Resetting += () =>
            {
                _accounts.Clear();
                _pending.Clear();
                Offline = false;
                LoggedInPlayerId = null;
            };
        }

        // Host/test hook: while true every request is answered with a ServiceUnavailable error.
        public static bool Offline;

        // Host/test hook: the Game Center player id of the last successful login (null before).
        public static string LoggedInPlayerId { get; private set; }

        // Host/test hook: the data version of a player's account (0 when it has none).
        public static uint GetDataVersion(string playerId)
        {
            Account account;
            return _accounts.TryGetValue(playerId, out account) ? account.DataVersion : 0u;
        }

        // Host/test hook: a copy of a player's stored values by key (empty when it has no account).
        public static Dictionary<string, string> GetStoredData(string playerId)
        {
            var values = new Dictionary<string, string>();
            Account account;
            if (_accounts.TryGetValue(playerId, out account))
            {
                foreach (var pair in account.Data)
                {
                    values.Add(pair.Key, pair.Value.Value);
                }
            }
            return values;
        }

        // Host/test hook: stores values for a player as if another device had saved them (creates
        // the account when needed; raises the data version by one, as an update does).
        public static void SetStoredData(string playerId, Dictionary<string, string> values)
        {
            Store(GetOrCreate(playerId), values, UserDataPermission.Private);
        }

        internal static void Answer<T>(Func<T> serve, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (_runner == null)
            {
                var host = new GameObject("PlayFabStandIn");
                UnityEngine.Object.DontDestroyOnLoad(host);
                _runner = host.AddComponent<Runner>();
            }
            _pending.Enqueue(new Pending
            {
                Frame = Time.frameCount,
                Run = () =>
                {
                    T result;
                    try
                    {
                        if (Offline)
                        {
                            throw new Failure(PlayFabErrorCode.ServiceUnavailable, "The PlayFab server cannot be reached.");
                        }
                        result = serve();
                    }
                    catch (Failure failure)
                    {
                        if (errorCallback != null)
                        {
                            errorCallback(failure.Error);
                        }
                        return;
                    }
                    if (resultCallback != null)
                    {
                        resultCallback(result);
                    }
                },
            });
        }

        internal static LoginResult Login(LoginWithGameCenterRequest request)
        {
            if (string.IsNullOrEmpty(request.PlayerId))
            {
                throw new Failure(PlayFabErrorCode.InvalidParams, "PlayerId is required.");
            }
            Account account;
            if (!_accounts.TryGetValue(request.PlayerId, out account))
            {
                if (request.CreateAccount != true)
                {
                    throw new Failure(PlayFabErrorCode.AccountNotFound, "No account for player " + request.PlayerId + ".");
                }
                account = GetOrCreate(request.PlayerId);
            }
            LoggedInPlayerId = request.PlayerId;
            return new LoginResult { PlayFabId = account.PlayFabId };
        }

        // Keys null or empty: every key. Data changed since IfChangedFromDataVersion or not at all:
        // an empty Data.
        internal static GetUserDataResult GetUserData(GetUserDataRequest request)
        {
            Account account = LoggedIn();
            var data = new Dictionary<string, UserDataRecord>();
            if (request.IfChangedFromDataVersion == null || account.DataVersion > request.IfChangedFromDataVersion.Value)
            {
                foreach (var pair in account.Data)
                {
                    if (request.Keys == null || request.Keys.Count == 0 || request.Keys.Contains(pair.Key))
                    {
                        data.Add(pair.Key, new UserDataRecord { Value = pair.Value.Value, LastUpdated = pair.Value.LastUpdated, Permission = pair.Value.Permission });
                    }
                }
            }
            return new GetUserDataResult { Data = data, DataVersion = account.DataVersion };
        }

        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest request)
        {
            Account account = LoggedIn();
            if (request.Data == null || request.Data.Count == 0)
            {
                throw new Failure(PlayFabErrorCode.InvalidParams, "Data is required.");
            }
            Store(account, request.Data, request.Permission ?? UserDataPermission.Private);
            return new UpdateUserDataResult { DataVersion = account.DataVersion };
        }

        private static Account LoggedIn()
        {
            if (LoggedInPlayerId == null)
            {
                throw new Failure(PlayFabErrorCode.NotAuthenticated, "Log in before using the data calls.");
            }
            return _accounts[LoggedInPlayerId];
        }

        private static Account GetOrCreate(string playerId)
        {
            Account account;
            if (!_accounts.TryGetValue(playerId, out account))
            {
                account = new Account { PlayFabId = (_accounts.Count + 1).ToString("X16") };
                _accounts.Add(playerId, account);
            }
            return account;
        }

        // A null value removes the key.
        private static void Store(Account account, Dictionary<string, string> values, UserDataPermission permission)
        {
            foreach (var pair in values)
            {
                if (pair.Value == null)
                {
                    account.Data.Remove(pair.Key);
                }
                else
                {
                    account.Data[pair.Key] = new UserDataRecord { Value = pair.Value, LastUpdated = DateTime.UtcNow, Permission = permission };
                }
            }
            account.DataVersion++;
        }

        // Answers the requests made on earlier frames, in the order they were made.
        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                while (_pending.Count > 0 && _pending.Peek().Frame < Time.frameCount)
                {
                    _pending.Dequeue().Run();
                }
            }
        }
    }
}
