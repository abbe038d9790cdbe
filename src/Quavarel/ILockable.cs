namespace Quavarel
{
    /// <summary>
    /// A lock held by any number of keys; locked while at least one key holds it.
    /// </summary>
    public interface ILockable
    {
        bool IsLocked { get; }

        bool Lock(object key);

        bool Unlock(object key);
    }
}
