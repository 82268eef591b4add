// Stand-in for PlayFab's client SDK (a sign-in and data server, not rebuilt): the calls the game
// makes, answered by PlayFabStandIn's in-memory server on a later frame.
using System;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Answer(() => PlayFabStandIn.Login(request), resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Answer(() => PlayFabStandIn.GetUserData(request), resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Answer(() => PlayFabStandIn.UpdateUserData(request), resultCallback, errorCallback);
        }
    }
}
