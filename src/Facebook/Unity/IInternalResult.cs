/*
 * Result with a callback identifier, visible only inside its own assembly.
 */
namespace Facebook.Unity {
    internal interface IInternalResult : IResult {
        string CallbackId { get; }
    }
}
