/*
 * Internal factory for a platform configuration and a token client, optionally reset.
 */
namespace GooglePlayGames
{
    using GooglePlayGames.Native.PInvoke;

    internal interface IClientImpl
    {
        PlatformConfiguration CreatePlatformConfiguration();
        GooglePlayGames.TokenClient CreateTokenClient(bool reset);
    }
}
