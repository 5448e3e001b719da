using System;

namespace bounty1
{
    /// <summary>
    /// A player profile; its name is the folder it is saved in under profiles.
    /// </summary>
    [Serializable]
    public class ProfileData : DataFormat
    {
        public string name;
    }
}
