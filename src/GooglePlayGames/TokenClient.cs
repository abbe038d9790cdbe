/*
 * Internal token source: email, access token, asynchronous ID token for a server client, rationale
 * text.
 */
namespace GooglePlayGames
{
    using System;

    internal interface TokenClient
    {
        string GetEmail();
        string GetAccessToken();
        void GetIdToken(string serverClientId, Action<string> idTokenCallback);
        void SetRationale(string rationale);
    }
}
