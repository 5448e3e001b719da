using System;

namespace bounty1
{
    /// <summary>
    /// Base of every object StorageManager serializes to the settings folder.
    /// </summary>
    [Serializable]
    public class DataFormat
    {
    }
}
