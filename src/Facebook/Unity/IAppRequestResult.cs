/*
 * Request result exposing the request ID and recipient identifier strings.
 */
using System.Collections;
using System.Collections.Generic;

namespace Facebook.Unity {
    public interface IAppRequestResult : IResult {
        string RequestID { get; }

        IEnumerable<string> To { get; }
    }
}
