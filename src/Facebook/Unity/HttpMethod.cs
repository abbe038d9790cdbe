/*
 * HTTP verbs GET, POST and DELETE, implicitly numbered from zero.
 */
namespace Facebook.Unity {
    public enum HttpMethod {
        GET,

        POST,

        DELETE,
    }
}
