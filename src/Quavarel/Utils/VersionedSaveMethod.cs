namespace Quavarel.Utils
{
    /**
     * A versioned save method.
     * Please note that this method can only handle serializable data.
     */
    public class VersionedSaveMethod : VersionedMethod
    {
        /// <summary>
        /// Same parsing as the load attribute; only the marker type differs.
        /// </summary>
        public VersionedSaveMethod(string versionStr) : base(versionStr) { }
    }
}
