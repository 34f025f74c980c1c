using System;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;

using C = GooglePlayGames.Native.Cwrapper.Types;

namespace GooglePlayGames
{
    /// <summary>
    /// Platform hooks used while building the Play Games client.
    /// </summary>
    internal interface IClientImpl
    {
        /// <summary>
        /// Creates the PlatformConfiguration for the PlayGamesClientConfiguration.
        /// 
        /// This is required during Builder.build()  This configuration MUST be set as part of the initial 
        /// creation of a ApiClient, so any configuration must happen before the ApiClient is created. 
        /// </summary>
        /// <returns>The platform configuration.</returns>
        /// <param name="clientConfig">The configuration built from the Builder.</param>
        PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

        TokenClient CreateTokenClient(bool reset);

        /// <summary>
        /// Reports its result through the callback, along with a status code.
        /// </summary>
        void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);

        /// <summary>
        /// Sets the gravity for popups. This is a immediate function on the client, and changes the location of popups such as 
        /// achievements, etc.
        /// 
        /// This is available as of R28 and versions greater than 0.10.06
        /// 
        /// </summary>
        /// <param name="apiClient">API client for the function</param>
        /// <param name="gravity">Gravity.</param>
        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
    }
}
