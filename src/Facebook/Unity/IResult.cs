using System.Collections;
using System.Collections.Generic;

namespace Facebook.Unity {
    /// <summary>
    /// Base result fields: error text, parsed dictionary, raw response string, and a cancellation
    /// flag.
    /// </summary>
    public interface IResult {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }
}
