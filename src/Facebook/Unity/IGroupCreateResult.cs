/*
 * Result exposing the identifier of a newly created group.
 */
namespace Facebook.Unity {
    public interface IGroupCreateResult : IResult {
        string GroupId { get; }
    }
}
