/*
 * Loads named sound cues and their audio buffers, then plays them through a fixed pool of reusable
 * Sound objects. LoadAssets reads a cue text file from each content folder and merges the cues, so
 * a later folder replaces a cue with the same name. It then gathers every distinct sound name the
 * cues list, loads one .ogg buffer per name, and rewrites each cue's sound names as buffer
 * indices. PlaySound resolves a cue name, picks a buffer index from that cue's shuffled order and
 * hands it to the first stopped pooled Sound. LoadAssets must run before any playback; when sound
 * is disabled it returns before creating the pool, cues or buffers.
 */
using System;
using SFML.Audio;
using SFML.Window;
using System.IO;
using System.Collections.Generic;

namespace bounty1
{
    public static class AudioManager
    {
        /// <summary>
        /// Cue definition file name, read once per content folder through Helpers.ContentPath.
        /// </summary>
        private const string FILENAME = "sounds.txt";
        private const string FOLDERNAME = "sounds";
        /// <summary>
        /// Size of the playback pool; when all of these Sounds are busy, a new PlaySound request is
        /// dropped.
        /// </summary>
        private const int MAXSIMULTANEOUSSOUNDS = 64;
        private const string SOUNDEXTENSION = "ogg";

        /// <summary>
        /// Maps a sound name to its index in soundBuffer; only buffers that loaded are present, so
        /// the indices stay dense.
        /// </summary>
        private static Dictionary<string, int> bufferDictionary;
        /// <summary>
        /// Maps a cue name to its index in soundCues with the dictionary's default case-sensitive
        /// keys, while the merge in LoadSoundCues matches names ignoring case.
        /// </summary>
        private static Dictionary<string, int> cueDictionary;
        private static SoundCue[] soundCues;

        private static SoundBuffer[] soundBuffer;
        /// <summary>
        /// Pool filled once by LoadAssets and reused for every PlaySound call.
        /// </summary>
        private static Sound[] soundArray;

        /// <summary>
        /// Integer multiplier applied to the options volume in the pooled PlaySound; starts at 1.
        /// </summary>
        private static int systemVolumeModifier = 1;

        public static int SystemVolumeModifier
        {
            get { return systemVolumeModifier; }
        }

        public static void SetSystemVolumeModifier(int value)
        {
            value = (int)Helpers.Clamp(value);
            systemVolumeModifier = value;
        }

        public static SoundCue[] soundcues
        {
            get { return soundCues; }
        }

        public static void LoadAssets(string[] contentFolders)
        {
            if (!Globals.optionsData.soundEnabled)
            {
                return;
            }

            // The pool is created before the cues and buffers; each slot is a Sound with no buffer
            // until PlaySound assigns one.
            soundArray = new Sound[MAXSIMULTANEOUSSOUNDS];
            for (int i = 0; i < soundArray.Length; i++)
            {
                soundArray[i] = new Sound();
            }

            LoadSoundCues(contentFolders, out soundCues, out cueDictionary);
            // Buffers can only be listed from the merged cues, so this must follow LoadSoundCues.
            LoadSoundBuffers(contentFolders, soundCues, out soundBuffer, out bufferDictionary);

            // Replaces each cue's sound names with buffer indices; without this step CueHistory
            // stays unset and playback has nothing to index.
            soundCues = InitializeSoundCues(bufferDictionary, soundCues);                
        }

        /// <summary>
        /// Merges cues from every content folder in order, and a file that is missing or fails to
        /// parse is logged and skipped. A cue whose name matches an earlier one, ignoring case,
        /// takes over that cue's slot, so the last folder wins while the first folder's ordering is
        /// kept; e.g. folders A then B both defining "hit" leave B's "hit" at A's index.
        /// </summary>
        private static void LoadSoundCues(string[] contentFolders, out SoundCue[] assetArray, out Dictionary<string, int> cueDictionary)
        {
            cueDictionary = new Dictionary<string, int>();
            assetArray = null;

            List<SoundCue> tmpArray = new List<SoundCue>();

            for (int i = 0; i < contentFolders.Length; i++)
            {
                string fileContents = Helpers.GetFileContents(Helpers.ContentPath(new string[] { contentFolders[i] }, FILENAME));
                SoundCue[] tmpCues;

                if (!ParseSoundShader(fileContents, out tmpCues))
                {
                    Helpers.WriteLog(string.Format("*** AudioManager: Failed to load audio text file: {0}/{1}/{2}", contentFolders[i], FOLDERNAME, FILENAME));
                    continue;
                }

                for (int j = 0; j < tmpCues.Length; j++)
                {
                    int tmpIndex = tmpArray.FindIndex(cue => cue.CueName.Equals(tmpCues[j].CueName, StringComparison.InvariantCultureIgnoreCase));
                    if (tmpIndex >= 0)
                    {
                        tmpArray[tmpIndex] = tmpCues[j]; 
                    }
                    else
                    {
                        tmpArray.Add(tmpCues[j]);
                    }
                }                
            }            

            assetArray = tmpArray.ToArray();

            for (int i = 0; i < assetArray.Length; i++)
            {
                // Indices follow the merged array order; because the merge already removed
                // case-insensitive duplicates, Add cannot meet a repeated key here.
                cueDictionary.Add(assetArray[i].CueName, i);
            }
        }

        /// <summary>
        /// Loads one SoundBuffer per distinct sound name. Every content folder is probed for each
        /// name, and the last folder holding the file supplies the path. A buffer that fails to
        /// construct, or has no file anywhere, is logged and left out. assetIndex only advances on
        /// success, so the dictionary values stay equal to positions in the list.
        /// </summary>
        private static void LoadSoundBuffers(string[] contentFolders, SoundCue[] cueArray, out SoundBuffer[] assetArray, out Dictionary<string, int> assetDictionary)
        {
            assetDictionary = new Dictionary<string, int>();
            int assetIndex = 0;
            string[] bufferList = GenerateBufferList(cueArray);

            List<SoundBuffer> tmpArray = new List<SoundBuffer>();
            
            for (int i = 0; i < bufferList.Length; i++)
            {
                string path = string.Empty;

                for (int j = 0; j < contentFolders.Length; j++)
                {
                    // Helpers.GetAssetFolders builds the path from the name and the pair {content
                    // folder, FOLDERNAME}; the ogg extension is appended afterwards.
                    string tmpPath = Helpers.GetAssetFolders(bufferList[i], new string[] { contentFolders[j], FOLDERNAME });
                    tmpPath = string.Format("{0}.{1}", tmpPath, SOUNDEXTENSION);
                    if (File.Exists(tmpPath))
                    {
                        // There is no break, so a later folder overrides an earlier match.
                        path = tmpPath;
                    }
                }

                if (!string.IsNullOrEmpty(path))
                {
                    try
                    {
                        tmpArray.Add(new SoundBuffer(path));
                        // Added only after the constructor succeeds, so a throwing load leaves
                        // both the list and the dictionary unchanged.
                        assetDictionary.Add(bufferList[i], assetIndex);

                        assetIndex++;
                        Helpers.WriteLog(string.Format("AudioManager: loaded \"{0}\" {1}", bufferList[i], path));
                    }
                    catch
                    {
                        Helpers.WriteLog(string.Format("*** AudioManager: failed to load sound asset: {0}", bufferList[i]));
                    }                    
                }
                else
                {
                    Helpers.WriteLog(string.Format("*** AudioManager: failed to load sound asset: {0}", bufferList[i]));
                }
            }            
            assetArray = tmpArray.ToArray();            
        }

        /// <summary>
        /// Turns each cue's sound names into buffer indices in the same order and stores them as
        /// the cue's CueHistory. A name with no loaded buffer is logged and stored as -1, so
        /// positions still line up with Sounds. Cues with no sounds keep a null CueHistory. Returns
        /// the same array it was given.
        /// </summary>
        private static SoundCue[] InitializeSoundCues(Dictionary<string, int> bufferDictionary, SoundCue[] soundCues)
        {
            for (int i = 0; i < soundCues.Length; i++)
            {
                if (soundCues[i].Sounds != null && soundCues[i].Sounds.Length > 0)
                {
                    int[] bufferArray = new int[soundCues[i].Sounds.Length];
 
                    for (int j = 0; j < soundCues[i].Sounds.Length; j++)
                    {
                        string bufferName = soundCues[i].Sounds[j];
                        int bufferIndex = Helpers.GetDictionaryIndex(bufferName, bufferDictionary);
                        if (bufferIndex < 0)
                        {
                            Helpers.WriteLog(string.Format("Error generating sound cue history: {0}", bufferName));
                            bufferArray[j] = -1;
                        }
                        else
                        {
                            bufferArray[j] = bufferIndex;
                        }
                    }
                    soundCues[i].CreateCues(bufferArray);
                }
            }

            return soundCues;
        }

        /// <summary>
        /// Collects each sound name once, in first-seen order across the cues; matching is exact,
        /// so names that differ only in case become separate buffers.
        /// </summary>
        private static string[] GenerateBufferList(SoundCue[] cueArray)
        {
            List<string> tmpArray = new List<string>();

            for (int i = 0; i < cueArray.Length; i++)
            {
                if (cueArray[i].Sounds != null && cueArray[i].Sounds.Length > 0)
                {
                    for (int j = 0; j < cueArray[i].Sounds.Length; j++)
                    {
                        if (!tmpArray.Contains(cueArray[i].Sounds[j]))
                        {
                            tmpArray.Add(cueArray[i].Sounds[j]);
                        }
                    }
                }
            }
            return tmpArray.ToArray();
        }

        /// <summary>
        /// Parses text of the form name { body }, repeated. Each pass takes the text before the
        /// next '{' as the trimmed cue name. The text up to the following '}' is the body, which
        /// Helpers.CommentStrip turns into the cue's sound list, and both are cut from the
        /// remaining string. Null content, or a '{' without a closing '}', fails the whole file;
        /// trailing text with no '{' ends parsing successfully. For example, "hit { a b }" gives
        /// one cue named "hit".
        /// </summary>
        private static bool ParseSoundShader(string fileContents, out SoundCue[] allCues)
        {
            allCues = null;
            
            if (fileContents == null)
            {
                return false;
            }
            
            List<SoundCue> cueList = new List<SoundCue>();

            bool reading = true;
            while (reading)
            {                
                // find cue name - { } - names are case sensitive!
                int index = fileContents.IndexOf("{", StringComparison.CurrentCultureIgnoreCase);
                if (index < 0)
                {
                    reading = false;
                }
                else
                {
                    string name = fileContents.Substring(0, index);
                    name = name.Trim();
                    fileContents = fileContents.Remove(0, index + 1);
                    
                    // find the actual cue data
                    int index2 = fileContents.IndexOf("}", StringComparison.CurrentCultureIgnoreCase);
                    if (index2 < 0)
                    {
                        reading = false;
                        return false;
                    }

                    string cueBody = fileContents.Substring(0, index2);
                    string[] cuedata = Helpers.CommentStrip(cueBody);
                    fileContents = fileContents.Remove(0, index2 + 1);
                    
                    cueList.Add(new SoundCue(name, cuedata));
                }                
            }

            allCues = cueList.ToArray();
            return true;
        }

        /// <summary>
        /// Builds a standalone Sound outside the pool on the first buffer of the cue's CueHistory,
        /// and the caller owns it. Any failure, such as nothing having been loaded, an unknown cue
        /// or a cue with no buffers, surfaces as an exception that is caught and turned into null.
        /// </summary>
        public static Sound GetSound(string cueName)
        {
            try
            {
                int tmpIndex = Helpers.GetDictionaryIndex(cueName, cueDictionary);
                int tmpIndex2 = soundCues[tmpIndex].CueHistory[0];
                Sound tmpSound = new Sound();
                tmpSound.SoundBuffer = soundBuffer[tmpIndex2];
                tmpSound.RelativeToListener = true;

                return tmpSound;
            }
            catch
            {
                return null;
            }
        }

        public static void PlaySound(string cueName)
        {
            PlaySound(cueName, 1f);
        }

        public static void PlaySound(string cueName, float pitch)
        {
            // Returning early here keeps the pool, which LoadAssets leaves null in that case, from
            // being touched.
            if (!Globals.optionsData.soundEnabled)
            {
                return;
            }

            int tmpIndex = Helpers.GetDictionaryIndex(cueName, cueDictionary);
            if (tmpIndex < 0)
            {
                Helpers.WriteLog(string.Format("Missing sound shader: \"{0}\"", cueName));
                return;
            }            
            // Advances the cue's play order, so repeated calls with the same name step through its
            // sounds.
            int bufferIndex = GetSoundCueHistory(tmpIndex);
            
            if (bufferIndex < 0)
            {
                Helpers.WriteLog(string.Format("Cannot find sound cue history: \"{0}\"", cueName));
                return;
            }
            PlaySound(bufferIndex, pitch);
            
        }

        /// <summary>
        /// Picks the next buffer index for a cue. With one sound it returns the first entry. With
        /// more, it advances PlayHistory until PlayHistory reaches the last position, then
        /// reshuffles, which resets PlayHistory to 0. For three sounds starting at 0, calls return
        /// entries 1, 2, then shuffle and return entry 0 of the new order, then 1, 2, and so on. A
        /// cue with no sounds gives -1.
        /// </summary>
        private static int GetSoundCueHistory(int cueIndex)
        {
            int soundsLength = soundCues[cueIndex].Sounds.Length;
            
            if (soundsLength <= 0)
            {
                return -1;
            }

            if (soundsLength <= 1)
            {
                return soundCues[cueIndex].CueHistory[0];
            }
            else
            {
                if (soundCues[cueIndex].PlayHistory >= (soundCues[cueIndex].Sounds.Length-1))
                {
                    soundCues[cueIndex].ShuffleArray();
                }
                else
                {
                    soundCues[cueIndex].UpdateHistory();
                }
                return soundCues[cueIndex].CueHistory[soundCues[cueIndex].PlayHistory];
            }
            
        }

        /// <summary>
        /// Uses the first pooled Sound whose status is Stopped; if none is stopped, the request is
        /// silently dropped. The buffer index must be valid for soundBuffer.
        /// </summary>
        private static void PlaySound(int bufferIndex, float pitch)
        {
            for (int i = 0; i < soundArray.Length; i++)
            {
                if (soundArray[i].Status == SoundStatus.Stopped)
                {
                    soundArray[i].SoundBuffer = soundBuffer[bufferIndex];
                    soundArray[i].RelativeToListener = true;
                    soundArray[i].Play();
                    // Volume is the options volume times the integer system modifier.
                    soundArray[i].Volume = (Globals.optionsData.soundVolume * AudioManager.SystemVolumeModifier);
                    soundArray[i].Pitch = pitch;
                    return;
                }
            }
        }
    }
}
