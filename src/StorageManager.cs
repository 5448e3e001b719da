/*
 * Static file helpers rooted in a per-user settings folder, which GetSettingsDirectory builds as
 * the Personal folder, then My Games, then the game folder, creating each level when missing.
 * Profiles are stored as profiles/<name>/profile.dat, written and read with BinaryFormatter
 * through SerializeObject and DeSerializeObject. Mods are folders under mods that each hold a
 * manifest.txt, either copied from the base content or fetched as text over HTTP. Most methods
 * catch exceptions and signal failure with false, null or an empty string. CreateSettingsDirectory
 * and SerializeObject also raise an error report through Helpers.ErrorReport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net;
using SFML.Graphics;
using SFML.Window;
namespace bounty1
{
    public static class StorageManager
    {
        #region Constants and Fields

        private static readonly string PROFILEFILENAME = "profile.dat";

        public static readonly string PROFILEDIR = "profiles";
        private static readonly string SAVESUFFIX = ".sav";
        public static readonly string AUTOSAVEPREFIX = @"autosave";

        public static readonly string MODDIR = "mods";
        public static readonly string MODFILE = "manifest.txt";

        /// <summary>
        /// An expression-bodied property reads GAMEDIR on every access; a static field initialized
        /// from GAMEDIR here would run before GAMEDIR is assigned, because static initializers run
        /// in textual order.
        /// </summary>
        static string SETTINGSDIRECTORY => GAMEDIR;
        private static readonly string GAMEDIR = "expat";

        #endregion

        #region Public Methods

        public static bool DeleteFolder(string directoryName)
        {
            // The folder name is resolved relative to the settings directory, so callers pass only
            // a subfolder name.
            string path = Path.Combine(GetSettingsDirectory(), directoryName);
            if (!Directory.Exists(path)) { return false; }

            try
            {
                // The recursive flag removes the folder with all of its contents; any exception is
                // swallowed and reported as false.
                Directory.Delete(path, true);
                return true;
            }
            catch { }
            return false;
        }

        public static string[] GetFileCreationDates(string[] fileNames)
        {
            // The result array matches the input index for index, and a file that cannot be read
            // gets an empty string so the alignment holds.
            string[] result = new string[fileNames.Length];
            for (int i = 0; i < fileNames.Length; i++)
            {
                try
                {
                    FileInfo info = new FileInfo(fileNames[i]);
                    // Formats the creation time as the short month name from
                    // Helpers.GetMonthNameShort, then the day, a comma and the year.
                    result[i] = string.Format("{0} {1}, {2}",
                        Helpers.GetMonthNameShort(info.CreationTime.Month),
                        info.CreationTime.Day,
                        info.CreationTime.Year);
                }
                catch
                {
                    result[i] = string.Empty;
                }
            }
            return result;
        }

        public static DateTime[] GetFileDateTime(string[] fileNames)
        {
            DateTime[] result = new DateTime[fileNames.Length];
            for (int i = 0; i < fileNames.Length; i++)
            {
                try
                {
                    FileInfo info = new FileInfo(fileNames[i]);
                    // This uses the last write time, not the creation time; an entry that throws
                    // keeps default(DateTime), which is DateTime.MinValue.
                    result[i] = info.LastWriteTime;
                }
                catch
                {
                }
            }
            return result;
        }

        public static string GetFileDateRaw(string filename)
        {
            try
            {
                FileInfo info = new FileInfo(filename);
                // The short date uses the current culture's format, and an empty string is
                // returned on any failure.
                return info.LastWriteTime.ToShortDateString();
            }
            catch { }

            return string.Empty;
        }


        public static string[] GetFileTimes(string[] fileNames)
        {
            string[] result = new string[fileNames.Length];
            for (int i = 0; i < fileNames.Length; i++)
            {
                // Unlike the methods above, exceptions from FileInfo propagate out of this method
                // to the caller.
                FileInfo info = new FileInfo(fileNames[i]);
                result[i] = info.LastWriteTime.ToShortTimeString();
            }
            return result;
        }
        // trims out the path and file type information
        // this is the name used in-game for the summary
        public static string[] GetCleanCampaignNames(string[] fileNames, string profileName)
        {
            string[] fileParsed = new string[fileNames.Length];
            for (int i = 0; i < fileNames.Length; i++)
            {
                // The loop copies the names into a new array so the caller's array is left
                // unchanged.
                fileParsed[i] = fileNames[i];
            }

            // remove the path, imagine if the player decides to name it C:\whatever, that should remain
            for (int i = 0; i < fileNames.Length; i++)
            {
                fileParsed[i] = Path.GetFileName(fileParsed[i]);
                // remove suffix too
                fileParsed[i] = fileParsed[i].Remove(fileParsed[i].Length - SAVESUFFIX.Length, SAVESUFFIX.Length);
            }
            return fileParsed;
        }

        /// <summary>
        /// Returns true if a filename in the array matches the candidate name.
        /// </summary>
        private static bool SaveFileExists(string[] fileArray, string candidateName)
        {
            for (int i = 0; i < fileArray.Length; i++)
            {
                // The comparison ignores case, so Run1 and run1 count as a match.
                if (string.Compare(fileArray[i], candidateName, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public static OptionsData LoadOptions()
        {
            // there aren't any writable options for anymore for this game, just return defaults
            return new OptionsData();
        }


        public static bool SaveProfile(ProfileData data)
        {
            // The folder is named after data.name, which gives profiles/<name>/profile.dat under
            // the settings directory; FileMode.Create in SerializeObject replaces an existing
            // file.
            return SerializeObject(
                Path.Combine(PROFILEDIR, data.name),
                PROFILEFILENAME, data);
        }

        public static ProfileData LoadProfile(string profileName)
        {
            DataFormat result = DeSerializeObject(Path.Combine(PROFILEDIR, profileName), PROFILEFILENAME);
            // A null result covers both a missing file and a failed read; the cast sits outside
            // any try, so a stored object of another DataFormat type throws here.
            if (result == null) { return null; }
            return (ProfileData)result;
        }
        /// <summary>
        /// Returns the profile used in the latest game run.
        /// </summary>
        public static ProfileData LoadLatestProfile()
        {
            // The profiles folder is created first, so the listing below can find it on a first
            // run.
            CreateSettingsDirectory(PROFILEDIR);
            // get profile candidates
            string[] profileList = GetProfileArray();
            if (profileList == null) { return null; }
            if (profileList.Length <= 0) { return null; }

            // GetProfileArray sorts oldest first, so start from the end
            for (int i = profileList.Length - 1; i >= 0; i--)
            {
                // Going from newest to oldest, profiles that fail to load are skipped until one
                // loads.
                ProfileData profile = LoadProfile(profileList[i]);
                if (profile != null)
                {
                    return profile;
                }
            }

            return null;
        }
        // just returns an array of file names, removes path and extension information
        public static string[] GetProfileArray()
        {
            string[] fileEntries;
            try
            {
                // Any failure to list the profiles folder turns into a null result instead of an
                // exception.
                fileEntries = Directory.GetDirectories(Path.Combine(GetSettingsDirectory(), PROFILEDIR));
            }
            catch
            {
                return null;
            }

            // prune candidates based on profile.dat
            List<string> candidatesList = new List<string>();
            for (int i = 0; i < fileEntries.Length; i++)
            {
                candidatesList.Add(fileEntries[i]);
            }
            // Walking backward lets RemoveAt drop folders that have no profile.dat without
            // shifting the indices still to be checked.
            for (int i = candidatesList.Count - 1; i >= 0; i--)
            {
                string profilePath = Path.Combine(candidatesList[i], PROFILEFILENAME);
                if (!File.Exists(profilePath))
                {
                    candidatesList.RemoveAt(i);
                }
            }
            fileEntries = candidatesList.ToArray();

            // Null is returned when no folder qualifies, and the caller checks for it.
            if (fileEntries.Length <= 0) { return null; }

            DateTime[] fileDates = new DateTime[fileEntries.Length];
            for (int i = 0; i < fileEntries.Length; i++)
            {
                // Each folder's last write time is read through FileInfo on the folder path.
                fileDates[i] = new FileInfo(fileEntries[i]).LastWriteTime;
            }

            // Array.Sort with a key array reorders both arrays by ascending date, so the oldest
            // profile comes first and the newest comes last.
            Array.Sort(fileDates, fileEntries);

            for (int i = 0; i < fileEntries.Length; i++)
            {
                // Only the folder names are returned; LoadProfile rebuilds the full path from
                // them.
                fileEntries[i] = Path.GetFileName(fileEntries[i]);
            }
            return fileEntries;
        }

        #endregion








        /// <summary>
        /// Create mod directory. Returns true on success.
        /// </summary>
        public static bool CreateModDir(string modName)
        {
            try
            {
                // The mods folder is ensured first, then the named mod folder inside it; any
                // exception gives false.
                CreateSettingsDirectory(MODDIR);
                string modDir = Path.Combine(Path.Combine(GetSettingsDirectory(), MODDIR), modName);
                if (!Directory.Exists(modDir))
                {
                    Directory.CreateDirectory(modDir);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }


        public static bool CopyBaseModFile(string modName)
        {
            try
            {
                string baseModFile = Helpers.ContentPath(new string[] { "base", "data" }, MODFILE);
                // The destination joins modName directly with the manifest name, so modName is
                // used as given and not placed under the settings mods folder.
                string destFile = Path.Combine(modName, MODFILE);               
                if (!File.Exists(baseModFile)) { return false; } // couldn't find base mod file to copy from
                // An existing manifest is never overwritten, and the call still reports success.
                if (!File.Exists(destFile))
                {
                    File.Copy(baseModFile, destFile);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static void CreateExampleMod()
        {
            CreateSettingsDirectory(MODDIR);
            // The example mod always lives in a folder named example_mod under the settings mods
            // folder.
            string modDir = Path.Combine(Path.Combine(GetSettingsDirectory(), MODDIR), "example_mod");

            try
            {
                if (!Directory.Exists(modDir))
                {
                    Directory.CreateDirectory(modDir);
                }
            }
            catch { }

            // copy the manifest file out to the directory, that way player can see what it looks like.
            try
            {
                string baseModFile = Helpers.ContentPath(new string[] { "base", "data" }, MODFILE);
                string destFile = Path.Combine(modDir, MODFILE);
                
                // If the base manifest is missing, the method returns without creating a file;
                // every error in this method is swallowed.
                if (!File.Exists(baseModFile)) { return; }
                if (!File.Exists(destFile))
                {
                    File.Copy(baseModFile, destFile);
                }
            }
            catch { }
        }

        // returns array of mod names - not the path
        public static string[] GetModArray()
        {
            CreateSettingsDirectory(MODDIR);
            string modDir = Path.Combine(GetSettingsDirectory(), MODDIR);

            // Directory.GetDirectories is not wrapped in a try, so an exception here reaches the
            // caller.
            string[] folders = Directory.GetDirectories(modDir);

            // must include a manifest.txt file, any other file is ignored
            List<string> newList = new List<string>();
            for (int i = 0; i < folders.Length; i++)
            {
                newList.Add(folders[i]);
            }
            // Walking backward keeps the remaining indices valid while folders without a manifest
            // are removed.
            for (int i = newList.Count - 1; i >= 0; i--)
            {
                string manifestPath = Path.Combine(newList[i], MODFILE);
                if (!File.Exists(manifestPath))
                {
                    newList.RemoveAt(i);
                }
            }

            // The kept entries are the strings Directory.GetDirectories returned, sorted with
            // List.Sort.
            newList.Sort();
            return newList.ToArray();
        }

        public static string GetModFullPath(string modName)
        {
            // The path is built without checking that the folder exists.
            return Path.Combine(GetSettingsDirectory(), Path.Combine(MODDIR, modName));
        }

        /// <summary>
        /// Returns true on success. Downloads the raw text of an include mod file.
        /// Always named manifest.txt.
        /// </summary>
        public static bool DownloadMod(string modName, DownloadStringCompletedEventHandler doneEvent)
        {
            string urlName = string.Format("http://mods.example/atomzombiesmasher/mods/{0}.txt", modName);
            Uri url = new Uri(urlName);

            // try to locate the mod, the web service is case-sensitive
            try
            {
                // True means only that the request started; the downloaded text or the error
                // arrives later through doneEvent.
                WebClient client = new WebClient();
                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(doneEvent);
                client.DownloadStringAsync(url);
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Download is done synchronously and returns the content.
        /// Returns null on any failure.
        /// </summary>
        public static string DownloadMod(string modName)
        {
            string urlName = string.Format("http://mods.example/atomzombiesmasher/mods/{0}.txt", modName);
            Uri url = new Uri(urlName);

            // try to locate the mod, the web service is case-sensitive
            try
            {
                WebClient client = new WebClient();
                // Any network or HTTP error is caught and turned into the null result.
                return client.DownloadString(url);
            }
            catch { }
            return null;
        }

        public static bool SaveModFile(string modName, string rawContent)
        {
            // The root settings folder is ensured first, with null meaning no subfolder.
            if (!Directory.Exists(GetSettingsDirectory()))
            {
                CreateSettingsDirectory(null);
            }
            // each mod has its own directory for custom files
            string modDirectory = Path.Combine(GetSettingsDirectory(), MODDIR);
            if (!Directory.Exists(modDirectory))
            {
                // modDirectory is already absolute, and Path.Combine returns a rooted second
                // argument unchanged, so CreateSettingsDirectory creates exactly this folder.
                StorageManager.CreateSettingsDirectory(modDirectory);
            }

            modDirectory = Path.Combine(modDirectory, modName);
            if (!Directory.Exists(modDirectory))
            {
                StorageManager.CreateSettingsDirectory(modDirectory);
            }

            string filePath = Path.Combine(modDirectory, MODFILE);
            // The result is whatever Helpers.WriteTextFile reports for writing the manifest into
            // the mod folder.
            if (Helpers.WriteTextFile(rawContent, filePath))
            {
                return true;
            }         
            return false;
        }

        public static bool CreateSettingsDirectory(string subdirectory)
        {
            string path = GetSettingsDirectory();
            // A null subdirectory means only the settings root is ensured.
            if (subdirectory != null)
            {
                try
                {
                    // Path.Combine can throw for invalid path characters, and that case is
                    // reported and returned as false.
                    path = Path.Combine(path, subdirectory);
                }
                catch (Exception ex)
                {
                    string text = string.Format("Folder name has invalid characters: {0}\n\n{1}", subdirectory, ex.Message);
                    Helpers.ErrorReport(text);
                    return false;
                }
            }

            if (!Directory.Exists(path))
            {
                try
                {
                    // CreateDirectory also creates any missing parent folders, so nested
                    // subdirectories work in one call.
                    Directory.CreateDirectory(path);
                }
                catch
                {
                    string text = string.Format("Failed to create save folder: {0}", path);
                    Helpers.ErrorReport(text);
                    return false;
                }
            }
            return true;
        }


        public static string GetSettingsDirectory()
        {
            // Personal is the user's documents folder; both levels below it are created on every
            // call when missing, and exceptions from that are not caught.
            string result = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            result = Path.Combine(result, "My Games");
            if (!Directory.Exists(result))
            {
                Directory.CreateDirectory(result);
            }
            result = Path.Combine(result, SETTINGSDIRECTORY);
            if (!Directory.Exists(result))
            {
                Directory.CreateDirectory(result);
            }
            return result;
        }


        /// <summary>
        /// Writes a dataFormat object to a file. Subdirectory can be null.
        /// </summary>
        private static bool SerializeObject(string subdirectory, string filename, DataFormat objectToSerialize)
        {
            // The subfolder is created under the settings root first, so the file stream below can
            // open inside it.
            CreateSettingsDirectory(subdirectory);

            if (subdirectory != null)
            {
                try
                {
                    // The file name is kept relative here and only made absolute by the next
                    // combine with the settings root.
                    filename = Path.Combine(subdirectory, filename);
                }
                catch (Exception ex)
                {
                    string text = string.Format("Folder name has invalid characters: {0}\n\n{1}", subdirectory, ex.Message);
                    Helpers.ErrorReport(text);
                    return false;
                }
            }
            string path = Path.Combine(GetSettingsDirectory(), filename);
            try
            {
                // FileMode.Create replaces any existing file, and any exception during open or
                // serialization gives false.
                using (Stream stream = File.Open(path, FileMode.Create))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(stream, objectToSerialize);
                }
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Loads a DataFormat object from a file. Subdirectory can be null.
        /// </summary>
        private static DataFormat DeSerializeObject(string subdirectory, string filename)
        {
            CreateSettingsDirectory(subdirectory);
            if (subdirectory != null)
            {
                filename = Path.Combine(subdirectory, filename);
            }

            string path = Path.Combine(GetSettingsDirectory(), filename);
            DataFormat result;
            
            // A missing file returns null before any stream is opened, so OpenOrCreate never
            // creates a file here.
            if(!File.Exists(path)) { return null; }

            try
            {
                using (Stream stream = File.Open(path, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    BinaryFormatter deserializer = new BinaryFormatter();
                    // The cast is inside the try, so a stored object that is not a DataFormat also
                    // gives null.
                    result = (DataFormat)deserializer.Deserialize(stream);
                }
            }
            catch { return null; }
            return result;
        }

        
    }
}
