namespace bounty1
{
    /// <summary>
    /// User options; OptionsManager writes every public field to settings.txt in this order.
    /// Volumes are on SFML's 0-100 scale, a screen position of -1 keeps the default and a frame
    /// limit of zero or less sets no cap.
    /// </summary>
    public class OptionsData
    {
        public int videoWidth = 1024;
        public int videoHeight = 768;
        public bool fullscreen = false;
        public bool vSync = true;
        public bool soundEnabled = true;
        public int musicVolume = 100;
        public int soundVolume = 100;
        public int screenPosX = -1;
        public int screenPosY = -1;
        public int framelimit = 0;
        public bool isNetbookMode = false;
    }
}
