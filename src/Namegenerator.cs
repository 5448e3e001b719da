/*
 * Loads word lists grouped by category from names.txt in the base content folder. It builds random
 * names for people, cities, planets, buildings, associates and injuries by joining random picks
 * from those categories. The file holds blocks of the form category { ... }, and each block's body
 * goes through Helpers.CommentStrip to become the word list. Category names map to row indexes of
 * nameBank through nameDictionary. Every generator goes through GetName, which returns "ERROR" for
 * a missing or empty category.
 */
using System;
using System.Collections.Generic;

namespace bounty1
{
	// Reads a file and adds all lines and values to a dictionary

	public class NameGenerator
	{
		const string NAMEFILE = "names.txt";

		private Dictionary<string, int> nameDictionary;

		/// <summary>
		/// One row per category, in file order; stays null if the file can't be read or has
		/// duplicate categories.
		/// </summary>
		private string[][]              nameBank;

		public NameGenerator()
		{
			GenerateRawFileListing();
		}

		private void GenerateRawFileListing()
		{
			// GET ENTIRE TEXT FILE
			string fileString = Helpers.GetFileContents(Helpers.ContentPath(new[] { "base" }, NAMEFILE));
			if (fileString == null || fileString.Length <= 0)
			{
				Helpers.WriteLog("Error: cannot access base/names.txt");
				return;
			}
			fileString = Helpers.RemoveEmptyLines(fileString);
			fileString += "     ";

			nameBank = ParseNameCategories(fileString);
		}

		private string[][] ParseNameCategories(string fileContents)
		{
			//POPULATE NAME CATEGORIES LIST		
			List<string> categories = new List<string>();
			List<string[]> nameArrays = new List<string[]>();
			bool goForever = true;

			// look for '{'
			while (goForever)
			{
				// Each pass consumes one block from the front of the remaining text; e.g. "person
				// {...} animal {...}" gives category "person" at index 0, then "animal" at index
				// 1.
				int curlyOpenBracket = fileContents.IndexOf("{", StringComparison.CurrentCultureIgnoreCase);
				if (curlyOpenBracket < 0)
				{
					goForever = false;
					break;
				}

				// save before the category gets deleted
				string category = fileContents.Substring(0, curlyOpenBracket);
				// Whatever precedes the brace, once trimmed, is the category name, so stray text
				// between blocks becomes part of the next name.
				category = category.Trim();

				// delete the start of line and the '{' character
				fileContents = fileContents.Remove(0, curlyOpenBracket + 1);

				int curlyClosedBracket = fileContents.IndexOf("}", StringComparison.CurrentCultureIgnoreCase);
				// A block without a closing bracket ends parsing. Categories read before it are
				// kept; the unclosed one is dropped.
				if (curlyClosedBracket < 0)
				{
					Helpers.WriteLog("Error: content/data/names.txt has a missing end bracket.");
					goForever = false;
					break;
				}

				string nameString = fileContents.Substring(0, curlyClosedBracket);
				string[] nameList = Helpers.CommentStrip(nameString);
				categories.Add(category);
				nameArrays.Add(nameList);

				fileContents = fileContents.Remove(0, curlyClosedBracket + 1);
			}

			// Check for duplicates

			for (int i = 0; i < categories.Count; i++)
			{
				for (int j = 0; j < categories.Count; j++)
				{
					if (i == j)
						continue;
					if (string.Compare(categories[i], categories[j], StringComparison.CurrentCultureIgnoreCase) == 0)
					{
						Helpers.WriteLog("Error: content/data/names.txt has duplicate name categories.");
						return null;
					}
				}
			}

			// Populate bank array
			string[][] bank = new string[categories.Count][];
			for (int i = 0; i < bank.Length; i++)
			{
				bank[i] = new string[nameArrays[i].Length];
				for (int j = 0; j < bank[i].Length; j++)
				{
					bank[i][j] = nameArrays[i][j];
				}
			}

			// Create dictionary
			nameDictionary = new Dictionary<string, int>();
			// Dictionary values are the bank row indexes, which match parse order.
			for (int i = 0; i < categories.Count; i++)
			{
				nameDictionary.Add(categories[i], i);
			}


			return bank;
		}

		public string GetName(string category)
		{
			int idx = Helpers.GetDictionaryIndex(category, nameDictionary);
			if (idx < 0)
			{
				string text = string.Format("Error: name generator missing category \"{0}\"", category);
				Helpers.WriteLog(text);

				return "ERROR";
			}

			int len = nameBank[idx].Length;
			if (len <= 0)
			{
				string text = string.Format("Error: name generator category \"{0}\" is empty.", category);
				Helpers.WriteLog(text); 
				return "ERROR";
			}

			// Picks one entry of the category at random.
			int randomIndex = Helpers.RandInt(0, len);
			return nameBank[idx][randomIndex];
		}


		public string GeneratePersonName()
		{
			int rand = Helpers.RandInt(0, 5);
			string name;
			// Values 0, 1 and 2 select the first three forms; any other value takes the "X the Y"
			// form.
			if (rand <= 0)
			{
				name = GetName("person") + " " + GetName("person");
			}
			else if (rand == 1)
			{
				name = GetName("adjective") + " " + GetName("person");
			}
			else if (rand == 2)
			{
				name = GetName("adjective") + " " + GetName("animal");
			}
			else
			{
				name = GetName("person") + " the " + GetName("animal");
			}

			return name.ToUpper();
		}

		public string GenerateCityName()
		{
			string name = string.Empty;
			name += GetName("cityprefix") + " ";
			// Two random cityname words are joined with no space before the case is adjusted.
			string base_word = GetName("cityname") + GetName("cityname");
			base_word = Helpers.GetSentenceCase(base_word);
			name += base_word;

			return name;
		}

		public string GeneratePlanetName()
		{
			string base_word = GetName("cityname") + GetName("cityname");
			base_word = Helpers.GetSentenceCase(base_word);

			return base_word;
		}

		public string GenerateBuildingName()
		{
			int rand = Helpers.RandInt(0, 3);
			string name;
			if (rand <= 0)
			{
				name = GetName("adjective") + " " + GetName("building");
			}
			else if (rand == 1)
			{
				name = GetName("animal") + " " + GetName("building");
			}
			else
			{
				name = GetName("person") + "'s " + GetName("building");
			}

			return name.ToUpper();
		}

		public string GenerateAssociateName()
		{
			// A person name followed by an associate word in parentheses, all upper-case.
			return string.Format("{0} ({1})", GetName("person"), GetName("associate")).ToUpper();
		}

		public string GenerateInjuryName()
		{
			return string.Format("{0} {1}", GetName("medical_adjective"), GetName("medical_noun")).ToUpper();
		}


	}
}
