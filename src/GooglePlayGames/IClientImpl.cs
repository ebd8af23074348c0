/*
 * Declares the platform hooks the games client depends on. They build a platform configuration
 * from client settings, create a token client, fetch player stats through a native API client
 * pointer and position popups. The token client has setters for what to request: auth code, email,
 * id token, web client id, account name, scopes and hidden popups. Next to these are getters,
 * sign-out, and a fetch that reports an int to its callback.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace GooglePlayGames
{
    /// <summary>
    /// Signature for reporting progress on an id as a double, with a bool callback.
    /// </summary>
    internal delegate void ReportProgress(string id, double progress,
        System.Action<bool> callback);

    internal interface IClientImpl
    {
        GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration(
            BasicApi.PlayGamesClientConfiguration clientConfig);

        TokenClient CreateTokenClient(bool reset);
        void GetPlayerStats(IntPtr apiClientPtr,
            Action<BasicApi.CommonStatusCodes, BasicApi.PlayerStats> callback);
        void SetGravityForPopups(IntPtr apiClient, BasicApi.Gravity gravity);
    }

    internal interface TokenClient
    {
        string GetEmail();

        string GetAuthCode();

        string GetIdToken();


        /// <summary>
        /// Delivers the code through the callback instead of a return value, so the request may
        /// finish asynchronously.
        /// </summary>
        void GetAnotherServerAuthCode(bool reAuthenticateIfNeeded, Action<string> callback);

        // Signout from the account
        void Signout();

        void SetRequestAuthCode(bool flag, bool forceRefresh);
        void SetRequestEmail(bool flag);
        void SetRequestIdToken(bool flag);
        void SetWebClientId(string webClientId);
        void SetAccountName(string accountName);
        void AddOauthScopes(string[] scopes);

        // Sets whether to hide the pop-ups that can appear during auth operations.
        void SetHidePopups(bool flag);

        bool NeedsToRun();
        void FetchTokens(System.Action<int> callback);
    }
}
