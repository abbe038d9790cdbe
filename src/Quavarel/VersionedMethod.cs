/*
 * Marks a method as tied to one version, parsed from a string when the attribute is built, and may
 * be applied several times to one method.
 */
using System;
using PrideLin;

namespace Quavarel
{
    /**
     * Attribute that states that a method is versioned
     */
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class VersionedMethod : Attribute
    {
        public PrideLin.Version saveVersion;

        public VersionedMethod(string versionStr)
        {
            saveVersion = new PrideLin.Version(versionStr);
        }

        public bool CanSaveVersion(PrideLin.Version version)
        {
            // Matches using PrideLin.Version's == operator against the version given to the
            // constructor.
            return saveVersion == version;
        }
    }
}
