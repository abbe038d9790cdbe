/*
 * Login result adding an AccessToken to the common IResult fields.
 */
namespace Facebook.Unity {
    public interface ILoginResult : IResult {
        AccessToken AccessToken { get; }
    }
}
