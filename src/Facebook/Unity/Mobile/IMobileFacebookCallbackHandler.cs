/*
 * Internal handler extending IFacebookCallbackHandler with completion hooks for app invites,
 * deferred app links and token refresh, each receiving a message string.
 */
using UnityEngine;

namespace Facebook.Unity.Mobile {
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler {
        void OnAppInviteComplete(string message);

        void OnFetchDeferredAppLinkComplete(string message);

        void OnRefreshCurrentAccessTokenComplete(string message);
    }
}
