/*
 * Read policy: cache-or-network is zero and default; network-only is one.
 */
namespace GooglePlayGames.BasicApi
{
    using GooglePlayGames.Native.Cwrapper;

    public enum DataSource
    {
        ReadCacheOrNetwork = 0,
        ReadNetworkOnly = 1
    }
}
