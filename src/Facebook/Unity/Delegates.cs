/*
 * Delegates for typed IResult callbacks, initialization, and Unity visibility changes.
 */
namespace Facebook.Unity {
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);
}
