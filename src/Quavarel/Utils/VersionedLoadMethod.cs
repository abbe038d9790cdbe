namespace Quavarel.Utils
{
    /**
     * A versioned load method.
     */
    public class VersionedLoadMethod : VersionedMethod
    {
        /// <summary>
        /// The version string is parsed once, when the attribute is built.
        /// </summary>
        public VersionedLoadMethod(string versionStr) : base(versionStr) { }
    }
}
