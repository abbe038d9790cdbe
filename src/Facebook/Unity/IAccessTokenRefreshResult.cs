/*
 * Result adding an AccessToken to the common IResult fields.
 */
using UnityEngine;

namespace Facebook.Unity {
    public interface IAccessTokenRefreshResult : IResult {
        AccessToken AccessToken { get; }
    }
}
