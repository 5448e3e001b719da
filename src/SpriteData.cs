namespace bounty1
{
    /// <summary>
    /// One named rectangle of a loaded image: its place in pixels and the same rectangle as 0..1
    /// texture coordinates for the GL batches.
    /// </summary>
    public class SpriteData
    {
        public float oglX1;
        public float oglY1;
        public float oglX2;
        public float oglY2;

        /// <summary>
        /// Index of the image in DrawManager, as passed to DrawManager.BindTexture.
        /// </summary>
        public int ImageIndex;

        public int Width;
        public int Height;
        public int StartX;
        public int StartY;
    }
}
