/*
 * Result offering list data and a texture besides the IResult fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
    public interface IGraphResult : IResult {
        IList<object> ResultList { get; }

        Texture2D Texture { get; }
    }
}
