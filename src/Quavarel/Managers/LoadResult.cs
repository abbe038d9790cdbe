namespace Quavarel.Managers
{
    /// <summary>
    /// What a system reports after loading a save: fine, retry from a backup, or start from an
    /// empty save.
    /// </summary>
    public enum LoadResult
    {
        Success,
        ErrorOccuredUseBackup,
        ErrorOccuredClearSave
    }
}
