namespace PrideLin
{
    /// <summary>
    /// A component whose settings can be copied from another instance of the same kind.
    /// </summary>
    public interface KoINestedComponent
    {
        void CopyValues(KoINestedComponent pOriginal);
    }
}
