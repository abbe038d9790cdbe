/*
 * App link result: the link URL, its target URL, a ref string, and extra key-value data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
    public interface IAppLinkResult : IResult {
        string Url { get; }

        string TargetUrl { get; }

        string Ref { get; }

        IDictionary<string, object> Extras { get; }
    }
}
