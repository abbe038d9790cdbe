using System.Collections.Generic;

namespace Quavarel
{
    /// <summary>
    /// Remote storage for save data.
    /// </summary>
    public interface ICloudSource
    {
        void PushSaveData(Dictionary<string, string> data);

        Dictionary<string, string> GetSaveData();
    }
}
