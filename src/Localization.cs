/*
 * Loads key/value UI strings from per-language CSV files and serves them by key. GetUserLanguage
 * reads a language code from a text file under the base content folder and falls back to "en" on
 * any exception. LoadLanguage then builds one shared dictionary from each content folder's file
 * for that code, and Get reads from it. Get returns "ERR: " plus the key before any load and for
 * missing keys, so gaps show as text instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SFML.Window;

namespace bounty1
{
	public static class Localization
	{
		private const string CSV_FILE = "strings.csv";
		private const string STRINGS_DIR = "strings";
		private const string DEFAULT_FILE = "default.txt";
		
		//Singleton attributes
		private static Dictionary<string, string> stringDictionary;

		//Singleton functions
		public static string GetUserLanguage()
		{
			try
			{
				string fullpath = Helpers.ContentPath(new string[] { "base", STRINGS_DIR, DEFAULT_FILE });
				string fulltext = Helpers.GetFileContents(fullpath);
				
				// If GetFileContents gives null, Trim throws and the catch falls back to "en". A
				// file holding only whitespace returns an empty code.
				fulltext = fulltext.Trim();

				return fulltext;
			}
			catch
			{
				//Most likely, something's wrong with the strings/default.txt file, so default to english.
			}
			
			return "en";
		}
		
		private static bool ProcessLine(string rawline, out string key, out string value)
		{
			key = string.Empty;
			value = string.Empty;
			
			// Only the first comma splits, so commas inside the value survive: the line
			// "greet","Hi, you" gives key greet and value Hi, you.
			int separator = rawline.IndexOf(',');
			
			if (separator < 0)
			{
				return false;
			}
			
			char[] trimchar = new char[] { '\"' };
			
			try
			{
				//CUT 'EM! CUT 'EM! USE QUOTES!
				key = rawline.Substring(0, separator);
				key = key.Trim();
				key = key.Trim(trimchar);
				
				value = rawline.Remove(0, separator + 1);
				value = value.Trim();
				value = value.Trim(trimchar);
				// A backslash followed by n in the file becomes a real line break, so multi-line
				// strings fit on one CSV line.
				value = value.Replace("\\n", "\n");
			}
			catch
			{
				MessageBox.Show(string.Format("Problem loading localization line:\n\n{0}", rawline), "Localization error");
			}
			
			return true;
		}
		
		private static void ShowGeneralError(string fullpath, string lang)
		{
			// The placeholders are numbered out of argument order: {2}/{3} take the folder and
			// file names of the language setting, and {1} takes the language.
			Helpers.WriteLog(string.Format("*** LocalizationManager: problem loading localization file: {0} Please verify {2}/{3} refers to a valid language (current: {1})",
			                              fullpath,
			                              lang,
			                              STRINGS_DIR,
			                              DEFAULT_FILE));
		}
		
		public static void LoadLanguage(string[] contentFolders, string lang)
		{
			Helpers.WriteLog(string.Format("LocalizationManager: loading language: {0}", lang));
			
			// Each folder's file is loaded in turn into one table; a later folder's key replaces an
			// earlier one's.
			stringDictionary = new Dictionary<string, string>();
			for (int i = 0; i < contentFolders.Length; i++)
			{
				string fullpath  = Helpers.ContentPath(new string[] { contentFolders[i], STRINGS_DIR, lang, CSV_FILE});
				// The result is ignored, so a missing file or a No answer in one folder ends only
				// that folder's load, and the remaining folders still load.
				LoadLanguage(fullpath, lang);
			}
		}
		
		private static bool LoadLanguage(string fullpath, string lang)
		{
			Helpers.WriteLog(string.Format("LocalizationManager: loading {0}", fullpath));
			
			string rawfile = Helpers.GetFileContents(fullpath);
			
			if (rawfile == null)
			{
				Helpers.WriteLog(string.Format("*** LocalizationManager: Cannot find localization file: {0}", fullpath));
				ShowGeneralError(fullpath, lang);
				return false;
			}
			rawfile = rawfile.Trim();
			
			if (rawfile.Length <= 0)
			{
				Helpers.WriteLog(string.Format("*** LocalizationManager: localization file is empty: {0}", fullpath));
				ShowGeneralError(fullpath, lang);
				return false;
			}
			
			// RemoveEmptyEntries skips blank lines. Each remaining line is trimmed before the
			// comment check, so indented "//" lines are skipped too.
			string[] rawlines = rawfile.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
			
			for (int i = 0; i < rawlines.Length; i++)
			{
				rawlines[i] = rawlines[i].Trim();
				
				if (rawlines[i].StartsWith("//"))
				{
					//comment line
					continue;
				}
				
				string currKey, currValue;
				
				// A line with no comma fails here, and the user chooses whether to go on. No
				// abandons the rest of this file but keeps every key already added.
				if (!ProcessLine(rawlines[i], out currKey, out currValue))
				{
					string errormsg = string.Format("Localization line is formatted incorrectly.\n\nCorrect format: \"key\",\"value\"\n\nProblem line: {0}\n\nDo you want to continue loading localization?", rawlines[i]);
					Helpers.WriteLog(errormsg);
					DialogResult result = MessageBox.Show(errormsg, "Localization error", MessageBoxButtons.YesNo);
					
					if (result == DialogResult.No)
					{
						return false;
					}
					
					continue;
				}
				
				if (stringDictionary.ContainsKey(currKey))
				{
					// A later duplicate key, in this file or a later folder's, replaces the earlier one.
					stringDictionary.Remove(currKey);
					Helpers.WriteLog(string.Format("*** LocalizationManager: removing duplicate key: {0} in file: {1}", currKey, fullpath));
				}
				
				stringDictionary.Add(currKey, currValue);
			}
			
			Helpers.WriteLog(string.Format("LocalizationManager: done loading strings ({0} strings).", stringDictionary.Count));
			return true;
		}
		
		public static string Get(string keyName)
		{
			if (stringDictionary == null)
				return string.Format("ERR: {0}", keyName);
			
			string value;
			if (stringDictionary.TryGetValue(keyName, out value))
			{
				return value;
			}
			return string.Format("ERR: {0}", keyName);
		}
	}
}
