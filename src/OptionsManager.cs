/*
 * Saves and loads user settings as a text file in the settings directory, with one name,
 * whitespace and value per line. WriteConfigFile uses reflection to write every public field of
 * the global OptionsData. ReadConfigFile starts from a fresh OptionsData and overrides only the
 * keys it reads by name, so a missing, malformed or unparsable entry keeps its default. A missing
 * or empty file makes ReadConfigFile write the current global options and return defaults. Key
 * matching ignores case, so the lowercase keys read here match the field names written.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using SFML.Window;

namespace bounty1
{
	//Contains user options.
	public static class OptionsManager
	{
		//-----CONSTANTS-----\\
		private const string SETTINGSFILE = "settings.txt";

		public static bool SettingsFileExists()
		{
			if (System.IO.File.Exists(Path.Combine(StorageManager.GetSettingsDirectory(), SETTINGSFILE)))
			{
				return true;
			}
			return false;
		}

		private static int FindKey(string[] rawlines, string key)
		{
			//returns -1 if not found

			for (int i = 0; i < rawlines.Length; i++)
			{
				string[] separatedKeyValue;
				// Splitting on spaces and tabs with empty entries dropped turns "vsync   true"
				// into two parts. A line holding only a name gives one part and is logged and
				// skipped.
				separatedKeyValue = rawlines[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);


				if (separatedKeyValue.Length < 2)
				{
					//there should be a key at index 0, and a value at index 1?

					Helpers.WriteLog(string.Format("*** OptionsManager: Invalid line: {0}", rawlines[i]));
					continue;
				}

				//Trim the whitespace on the key
				separatedKeyValue[0] = separatedKeyValue[0].Trim();

				// The first matching line wins, so if a key appears twice, the later line is
				// ignored.
				if (string.Compare(separatedKeyValue[0], key, true) == 0)
				{
					//we found it!
					return i;
				}
			}

			return -1;
		}

		private static string GetRawValue(string[] rawlines, string key)
		{
			//returns NULL if key not found

			int foundindex = FindKey(rawlines, key);

			if (foundindex < 0)
			{
				//key not found.
				return null;
			}

			//found, extract the value.
			string line = rawlines[foundindex];
			int firstseparatorspace = line.IndexOf(' ');
			int firstseparatortab = line.IndexOf('\t');
			int firstseparatorindex;

			// FindKey only returns lines that split into at least two parts, so a separator exists
			// here. The earlier of space or tab marks the end of the name.
			if (firstseparatorspace >= 0 && firstseparatortab >= 0)
			{
				firstseparatorindex = Math.Min(firstseparatorspace, firstseparatortab);
			}
			else if (firstseparatorspace >= 0)
			{
				firstseparatorindex = firstseparatorspace;
			}
			else
			{
				firstseparatorindex = firstseparatortab;
			}

			// Everything after the name is kept, so a value with inner spaces stays whole after
			// Trim: "name  a b" gives "a b".
			string result = line.Remove(0, firstseparatorindex);

			//Process the raw value.
			if (string.IsNullOrEmpty(result))
			{
				return null;
			}

			result = result.Trim();

			return result;
		}

		private static bool GetConfig_Int(string[] rawlines, string key, out int value)
		{
			//returns false if key not found or wrong format

			value = 0;

			string result = GetRawValue(rawlines, key);

			if (string.IsNullOrEmpty(result))
			{
				return false;
			}

			// On a parse failure, value is 0 and false is returned. GetIntValue discards that 0
			// and keeps its default.
			if (!int.TryParse(result, out value))
			{
				return false;
			}

			return true;
		}

		private static bool GetConfig_Bool(string[] rawlines, string key, out bool value)
		{
			//returns false if key not found or wrong format
			value = false;

			string result = GetRawValue(rawlines, key);

			if (string.IsNullOrEmpty(result))
			{
				return false;
			}

			// Only the words true and false, in any case, are accepted. Values such as 1, 0 or yes
			// fall back to the default.
			if (string.Compare(result, "true", true) == 0)
			{
				value = true;
			}
			else if (string.Compare(result, "false", true) == 0)
			{
				value = false;
			}
			else
			{
				return false; //neither, return false
			}

			return true;
		}

		public static bool WriteConfigFile()
		{
			Type optionType = typeof(OptionsData);
			FieldInfo[] infoPool = optionType.GetFields();

			string output = string.Empty;

			for (int i = 0; i < infoPool.Length; i++)
			{
				string name = infoPool[i].Name;
				// A bool field's ToString writes True or False, which GetConfig_Bool reads back
				// through its case-insensitive compare.
				string value = infoPool[i].GetValue(Globals.optionsData).ToString();

				output += name;

				// Pads the name to 20 columns with at least one space. "vSync" (5 characters) gets
				// 15 spaces, and a name of 20 or more characters gets one.
				int padcount = Math.Max(20 - name.Length, 1);
				for (int j = 0; j < padcount; j++)
				{
					output += ' ';
				}

				output += string.Format("{0}\n", value);
			}

			string fullpath = Path.Combine(StorageManager.GetSettingsDirectory(), SETTINGSFILE);
			return Helpers.WriteTextFile(output, fullpath);
		}

		public static OptionsData ReadConfigFile()
		{
			string fullpath = Path.Combine(StorageManager.GetSettingsDirectory(), SETTINGSFILE);
			Helpers.WriteLog(string.Format("OptionsManager: loading settings: {0}", fullpath));

			//Make sure settings file exists first.
			if (!System.IO.File.Exists(fullpath))
			{
				//failed to find file, return default options
				Helpers.WriteLog(string.Format("*** OptionsManager: Cannot find settings file: {0}", fullpath));

				// This writes Globals.optionsData as it currently stands, while the method itself
				// returns a new default OptionsData.
				WriteConfigFile();
				return new OptionsData();
			}

			string rawfile = Helpers.GetFileContents(fullpath);
			if (string.IsNullOrEmpty(rawfile))
			{
				//just in case settings file empty
				Helpers.WriteLog(string.Format("*** OptionsManager: Settings file empty: {0}", fullpath));

				WriteConfigFile();
				return new OptionsData();
			}

			OptionsData optionsnew = new OptionsData();

			//break the string into lines
			string[] rawlines = rawfile.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

			//trim every line
			for (int i = 0; i < rawlines.Length; i++)
			{
				rawlines[i] = rawlines[i].Trim();
			}

			//process every line
			optionsnew.videoWidth = GetIntValue("videowidth", rawlines, optionsnew.videoWidth);
			// Each read passes the field's current default as the fallback. Public fields not read
			// by name in this list are written out but never read back.
			optionsnew.videoHeight = GetIntValue("videoheight", rawlines, optionsnew.videoHeight);
			optionsnew.fullscreen = GetBoolValue("fullscreen", rawlines, optionsnew.fullscreen);
			optionsnew.vSync = GetBoolValue("vsync", rawlines, optionsnew.vSync);
			optionsnew.musicVolume = GetIntValue("musicvolume", rawlines, optionsnew.musicVolume);
			optionsnew.soundVolume = GetIntValue("soundvolume", rawlines, optionsnew.soundVolume);
			optionsnew.soundEnabled = GetBoolValue("soundenabled", rawlines, optionsnew.soundEnabled);

			optionsnew.screenPosX = GetIntValue("screenposx", rawlines, optionsnew.screenPosX);
			optionsnew.screenPosY = GetIntValue("screenposy", rawlines, optionsnew.screenPosY);

			Helpers.WriteLog("OptionsManager: done loading settings.");
			return optionsnew;
		}

		private static bool GetBoolValue(string keyName, string[] rawlines, bool defaultValue)
		{
			bool foundValue;

			if (GetConfig_Bool(rawlines, keyName, out foundValue))
			{
				return foundValue;
			}
			return defaultValue;
		}

		private static int GetIntValue(string keyName, string[] rawlines, int defaultValue)
		{
			int foundValue;

			if (GetConfig_Int(rawlines, keyName, out foundValue))
			{
				return foundValue;
			}
			return defaultValue;
		}
	}
}
