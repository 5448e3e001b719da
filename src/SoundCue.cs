/*
 * Holds one cue: its name, the sound names read for it, and, after CreateCues, an array of buffer
 * indices walked in order through playHistory. ShuffleArray reorders that array in place and
 * restarts the walk at 0, while UpdateHistory steps it forward. The caller decides which to call.
 */
namespace bounty1
{
    public class SoundCue
    {
        private string cueName; // shader's name
        private int playHistory;
        private int[] cueHistory;
        private string[] sounds;

        public string CueName
        {
            get { return cueName; }
        }

        public int PlayHistory
        {
            get { return playHistory; }
        }

        public int[] CueHistory
        {
            get { return cueHistory; }
        }

        public string[] Sounds
        {
            get { return sounds; }
        }        

        public SoundCue(string name, string[] soundArray)
        {
            cueName = name;
            sounds = soundArray;            
        }

        /// <summary>
        /// Swaps from the last slot downward, each with a slot drawn by Helpers.random.Next(n)
        /// before n is decremented; CreateCues must have run first.
        /// </summary>
        public void ShuffleArray()
        {
            playHistory = 0;
            int n = cueHistory.Length;
            while (n > 1)
            {
                int k = Helpers.random.Next(n);
                n--;
                int temp = cueHistory[n];
                cueHistory[n] = cueHistory[k];
                cueHistory[k] = temp;
            }
        }

        public void UpdateHistory()
        {
            playHistory++;
        }

        public void CreateCues(int[] cues)
        {
            // Keeps the caller's array itself, so shuffling reorders that same array.
            cueHistory = cues;
        }
    }    
}
