/*
 * Supplies game parameter defaults from a hard-coded table and string assets loaded from
 * manifest.txt files in content folders. LoadManifest must run before GetValue, which searches the
 * parameter array by name; LoadAssets must run before GetString, which resolves a key through a
 * name-to-index dictionary into a string array. Lookups that miss are logged and answered with a
 * fallback: a boxed 0 for parameters, an empty string for strings. When several content folders
 * define the same string key, the folder listed later wins.
 */
using System;
using System.Collections.Generic;

namespace bounty1
{
    /// <summary>
    /// Pairs a parameter name, taken from the text of a Parm value, with its default; Value returns
    /// that default as an object.
    /// </summary>
    class GameParameter
    {
        string name;
        object defaultValue;
        Type type;

        public string Name { get { return name; } }
        public object Value { get { return defaultValue; } }

        public GameParameter(Parm _name, object _defaultValue, Type _type)
        {
            name = _name.ToString();
            defaultValue = _defaultValue;
            type = _type;
        }
    }

    /// <summary>
    /// Data Manager holding default values.
    /// Will also at some point contain client-side data such as language settings.
    /// 
    /// NOT CURRENTLY READING MANIFEST FROM FILE
    /// </summary>
    public static class ManifestManager
    {
        const string FILENAME = @"manifest.txt";

        static GameParameter[] parameters;

        static string[] strings;
        static Dictionary<string, int> stringDictionary;

        //load manifest with default values
        public static void LoadManifest()
        {
            // Each call builds a fresh array, replacing any earlier one. Values are boxed, so
            // callers must cast to the stored type, e.g. (int) for gridsize, which holds 50, or
            // (string) for modname.
            parameters = new GameParameter[]
            {
                new GameParameter(Parm.modname, "default mod", typeof(string)),

                new GameParameter(Parm.capturetime_unsupplied, 4, typeof(int)),
                new GameParameter(Parm.capturetime_supplied, 10, typeof(int)),
                new GameParameter(Parm.gridsize, 50, typeof(int)),
                new GameParameter(Parm.warp_energycost, 5, typeof(int)),
                new GameParameter(Parm.warp_moralecost, 80, typeof(int)),
                new GameParameter(Parm.buildRadius, 750, typeof(int)), //planets
                new GameParameter(Parm.railgun_energycost, -5, typeof(int)),
                new GameParameter(Parm.fleet_movespeed_min, 50, typeof(int)),
                new GameParameter(Parm.fleet_movespeed_max, 150, typeof(int)),
                new GameParameter(Parm.fleet_fleetsizescalar, 2000, typeof(int)),
                new GameParameter(Parm.fleet_combatspeed, 20, typeof(int)),
                new GameParameter(Parm.relay_diameter, 128, typeof(int)),
                new GameParameter(Parm.supply_rupeecost, 0, typeof(int)),
                new GameParameter(Parm.fleet_rupeecost, -5, typeof(int)),
                new GameParameter(Parm.shipyard_energycost, -5, typeof(int)),

                new GameParameter(Parm.catbird_energy_maintcost, -15, typeof(int)),

                new GameParameter(Parm.planet_rupeeIncome, 2, typeof(int)),
                new GameParameter(Parm.catbirdreal_energycost, 1000, typeof(int)),
            };
        }

        /// <summary>
        /// A missing parameter is logged and answered with a boxed int 0, whatever type the
        /// parameter would have had.
        /// </summary>
        public static object GetValue(Parm parameterName)
        {
            int index = GetParameterIndex(parameterName);
            if (index < 0)
            {
                Helpers.WriteLog(String.Format("Error: Manifest Manager cannot find parameteter \"{0}\"", parameterName));
                return 0;
            }

            return parameters[index].Value;
        }

        /// <summary>
        /// Linear search comparing the Parm value's name text with each stored name; the first
        /// match wins and -1 means none was found.
        /// </summary>
        private static int GetParameterIndex(Parm parameterName)
        {
            string paramNameString = parameterName.ToString();
            for (int i = 0; i < parameters.Length; i++)
            {
                // String.Compare returns 0 only when the two names are equal, and this overload is
                // case-sensitive.
                if (String.Compare(parameters[i].Name, paramNameString) == 0)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// A negative index from the dictionary lookup means the key was never loaded; the miss is
        /// logged and an empty string returned.
        /// </summary>
        public static string GetString(string keyName)
        {
            int index = Helpers.GetDictionaryIndex(keyName, stringDictionary);
            if (index < 0)
            {
                Helpers.WriteLog(String.Format("String not found: {0}", keyName));
                return String.Empty;
            }
            return strings[index];
        }

        public static void LoadAssets(string[] contentFolders)
        {
            LoadStringAssets(contentFolders, out strings, out stringDictionary);
        }

        /// <summary>
        /// Merges the key/value pairs of every folder's manifest.txt into one array plus a
        /// key-to-index dictionary, visiting folders in the given order.
        /// </summary>
        private static void LoadStringAssets(string[] contentFolders, out string[] assetArray, out Dictionary<string, int> assetDictionary)
        {
            assetArray = null;
            assetDictionary = new Dictionary<string, int>();
            int assetCount = 0;

            List<string> bufferArray = new List<string>();
            for (int folder = 0; folder < contentFolders.Length; folder++)
            {
                var file_contents = Helpers.GetFileContents(
                    Helpers.ContentPath(new string[] { contentFolders[folder] }, FILENAME));

                string[] keys;
                string[] values;

                // A folder whose file is missing or empty is skipped; the others still load.
                if (!Helpers.GetKeyValues(file_contents, out keys, out values)) continue;

                for (int i = 0, n = keys.Length; i < n; i++)
                {
                    // A key seen in an earlier folder keeps its slot and has its value
                    // overwritten. For example, if folder A gives title=Foo and folder B gives
                    // title=Bar, title gets index 0 with "Foo", then index 0 becomes "Bar".
                    int dictionaryIndex = Helpers.GetDictionaryIndex(keys[i], assetDictionary);

                    if (dictionaryIndex >= 0)
                    {
                        bufferArray[dictionaryIndex] = values[i];
                    }
                    else
                    {
                        // assetCount always equals bufferArray.Count before the Add, so the index
                        // stored in the dictionary is the position of the value just appended.
                        bufferArray.Add(values[i]);
                        assetDictionary.Add(keys[i], assetCount);
                        assetCount++;
                    }
                }
            }

            // The out array stays null until here, and the finished list is converted to an array
            // once all folders are read.
            assetArray = bufferArray.ToArray();
        }
    }
}
