/*
 * Share result exposing the identifier of the created post.
 */
namespace Facebook.Unity {
    public interface IShareResult : IResult {
        string PostId { get; }
    }
}
