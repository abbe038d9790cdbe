using System;
using System.Collections.Generic;

namespace Quavarel
{
    /// <summary>
    /// Finds or creates the instances a calling type may import.
    /// </summary>
    public interface IImporter
    {
        List<T> ImportInstances<T>(Type callingType);

        List<T> CreateAndImportInstances<T>(Type callingType);

        List<T> ImportAll<T>(Type callingType);
    }
}
