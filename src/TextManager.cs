/*
 * Loads the fonts named in each content folder's list file, serves them by Fonts enum name, and
 * uses them to build, measure, align and wrap SFML Text. LoadFonts must run before the other
 * members, since GetFont looks names up in the dictionary and array that it fills; the dictionary
 * maps each key to its index in the array. The measuring helpers create a throwaway Text on each
 * call, so StringWrap measures every word this way. GetCharacterPosition maps a point to the index
 * of the nearest character.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    public static class TextManager
    {
        /// <summary>
        /// Maps a key to its index in fontArray; LoadFonts replaces both together.
        /// </summary>
        private static Dictionary<string, int> fontDictionary;
        private static Font[] fontArray;

        public static Font GetFont(Fonts fontName)
        {
            // A negative index means the name was never loaded, and null is returned instead of an
            // exception.
            var index = Helpers.GetDictionaryIndex(fontName.ToString(), fontDictionary);
            if (index < 0)
                return null;
            return fontArray[index];
        }

        public static void LoadFonts(string[] contentFolders)
        {
            LoadFonts(contentFolders, out fontDictionary, out fontArray);
        }

        private static void LoadFonts(string[] contentFolders, out Dictionary<string, int> assetDictionary, out Font[] assetArray)
        {
            const string section = "fonts";
            const string list = "fonts.txt";
            assetArray = null;
            assetDictionary = new Dictionary<string, int>();
            var assetCounter = 0;
            var assets = new List<Font>();

            // Folders are read in order, so a key listed again in a later folder replaces the
            // earlier font at the same index. A folder whose list cannot be parsed is skipped.
            for (var f = 0; f < contentFolders.Length; f++)
            {
                var fileData = Helpers.GetFileContents(Helpers.ContentPath(new[] { contentFolders[f] }, list));
                string[] items, keys;
                if (!Helpers.GetKeyValues(fileData, out keys, out items)) continue;
                for (int i = 0, len = keys.Length; i < len; i++)
                {
                    Font newAsset;

                    var assetPath = Helpers.GetAssetFolders(items[i], new[] { contentFolders[f], section });
                    // A font that fails to load is logged and skipped, which leaves any font
                    // loaded earlier for that key in place.
                    try
                    {
                        newAsset = new Font(assetPath);
                    }
                    catch
                    {
                        Helpers.WriteLog(string.Format("*** DrawManager: failed to load font: {0}  Key: {1} Value: {2}", assetPath, keys[i], items[i]));
                        continue;
                    }

                    var dictIndex = Helpers.GetDictionaryIndex(keys[i], assetDictionary);
                    if (dictIndex >= 0)
                    {
                        // A replacement keeps its index, so assetCounter grows only for new keys
                        // and stays equal to the list's length.
                        assets[dictIndex] = newAsset;
                    }
                    else
                    {
                        assets.Add(newAsset);
                        assetDictionary.Add(keys[i], assetCounter);
                        assetCounter++;
                        Helpers.WriteLog(string.Format("Font: loaded {0}", assetPath));
                    }
                }
            }

            assetArray = assets.ToArray();
        }

        /// <summary>
        /// Make a Text object
        /// </summary>
        /// <param name="displayString">The text to display.</param>
        /// <param name="fontname">The font to use.</param>
        /// <param name="size">Font size in pixels.</param>
        /// <param name="position">The starting position of the text.</param>
        /// <param name="alignment">The alignment of the text.</param>
        /// <returns>A Text object</returns>
        public static Text Make(string displayString, Fonts fontname, int size, Vector2f position, TextAlign alignment)
        {
            // Create a text
            var text = new Text(displayString, GetFont(fontname), (uint)size)
            {
                Position = position
            };
            // The origin is set after Position, so the alignment is relative to the given
            // position; for example, centerCenter puts the middle of the text on it.
            text.Origin = GetAlignment(alignment, text);
            return (text);
        }

        /// <summary>
        /// Gets the alignment origin of the rendered text.
        /// </summary>
        /// <param name="textAlign"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static Vector2f GetAlignment(TextAlign textAlign, Text text)
        {
            // The center options add rect.Top, the offset SFML leaves above the glyphs. With Top
            // 4, Width 100 and Height 20, centerCenter gives (50, 14) and rightBottom gives (100,
            // 20); results are truncated to whole pixels at the end.
            var rect = text.GetLocalBounds();
            var y = rect.Top;
            var width = rect.Width;
            var height = rect.Height;

            // Stays at 0,0 for any alignment value not matched below.
            var newOrigin = new Vector2f(0, 0);
            if (textAlign == TextAlign.leftTop)
            {
                newOrigin = new Vector2f(0, 0);
            }
            else if (textAlign == TextAlign.leftCenter)
            {
                newOrigin = new Vector2f(0, height / 2f + y);
            }
            else if (textAlign == TextAlign.leftBottom)
            {
                newOrigin = new Vector2f(0, height);
            }
            else if (textAlign == TextAlign.centerTop)
            {
                newOrigin = new Vector2f(width / 2f, 0);
            }
            else if (textAlign == TextAlign.centerCenter)
            {
                newOrigin = new Vector2f(width / 2f, height / 2f + y);
            }
            else if (textAlign == TextAlign.centerBottom)
            {
                newOrigin = new Vector2f(width / 2f, height);
            }
            else if (textAlign == TextAlign.rightTop)
            {
                newOrigin = new Vector2f(width, 0);
            }
            else if (textAlign == TextAlign.rightCenter)
            {
                newOrigin = new Vector2f(width, height / 2f + y);
            }
            else if (textAlign == TextAlign.rightBottom)
            {
                newOrigin = new Vector2f(width, height);
            }

            //Round them off
            return (new Vector2f((int)newOrigin.X, (int)newOrigin.Y));
        }

        /// <summary>
        /// Measures a Text at its default position and scale; the font size is truncated to a whole
        /// number.
        /// </summary>
        public static float GetStringWidth(string text, Fonts fontname, float fontSize)
        {
            return new Text(text, GetFont(fontname), (uint)fontSize).GetGlobalBounds().Width;
        }

        public static float GetStringHeight(string text, Fonts fontname, float fontSize)
        {
            return new Text(text, GetFont(fontname), (uint)fontSize).GetGlobalBounds().Height;
        }

        /// <summary>
        /// Wraps the sentence to fit in a given width
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="_width">Width to fit.</param>
        /// <param name="fontname">Font.</param>
        /// <param name="fontsize">Size.</param>
        /// <returns>The wrapped string.</returns>
        public static string StringWrap(string text, int _width, Fonts fontname, float fontsize)
        {
            var rawtext = new Text(text, GetFont(fontname), (uint)fontsize);
            return StringWrap(rawtext, _width, fontname);
        }

        /// <summary>
        /// Wraps the sentence to fit in a given width
        /// </summary>
        /// <param name="rawtext">Text.</param>
        /// <param name="_width">Width to fit.</param>
        /// <param name="fontname">Font.</param>
        /// <returns></returns>
        public static string StringWrap(Text rawtext, int _width, Fonts fontname)
        {
            // Returns null for a null string. The font size comes from the Text, but widths are
            // measured with fontname, not with the Text's own font.
            var text = rawtext.DisplayedString;
            var fontsize = (int)rawtext.CharacterSize;
            if (text == null)
                return null;

            // Existing line breaks are kept and each line wraps on its own; runs of spaces
            // collapse to one because empty words are dropped.
            var lineOfStrings = text.Split('\n');
            var wrappedText = string.Empty;
            for (var i = 0; i < lineOfStrings.Length; i++)
            {
                var currentLineWidth = new Vector2f(0, 0);
                var words = lineOfStrings[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (var j = 0; j < words.Length; j++)
                {
                    // Each word is measured with its trailing space and added to a running width.
                    // With a limit of 100 and words 40, 40 and 30 wide, the third word brings the
                    // total to 110, so a newline goes before it and the new line starts at 30.
                    currentLineWidth.X += GetStringWidth(words[j] + ' ', fontname, fontsize);

                    if (currentLineWidth.X < _width)
                        wrappedText += words[j] + ' ';
                    else
                    {
                        // The finished line's trailing spaces are trimmed before the break; the
                        // last line keeps its trailing space.
                        wrappedText = wrappedText.TrimEnd(' ') + '\n';
                        currentLineWidth = new Vector2f(0, 0);
                        currentLineWidth.X += GetStringWidth(words[j] + ' ', fontname, fontsize);
                        wrappedText += words[j] + ' ';
                    }
                }

                if (i < lineOfStrings.Length - 1)
                    wrappedText += '\n';
            }

            return (wrappedText);
        }

        /// <summary>
        /// Gets the cursor index position of a string,with a given text position (top left).
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="pos">The string's position.</param>
        /// <param name="target">The position to test against.</param>
        /// <returns></returns>
        public static int GetCharacterPosition(string str, Vector2f pos, Vector2f target, Fonts fontname, float fontsize)
        {
            var text = new Text(str, GetFont(fontname), (uint)fontsize) { Position = pos };
            return (GetCharacterPosition(text, pos, target));
        }

        public static int GetCharacterPosition(Text text, Vector2f strPos, Vector2f targetPos)
        {
            var str = text.DisplayedString;
            if (string.IsNullOrEmpty(str))
                return -1;

            float lowest = int.MaxValue;
            var index = -1;

            // Strict less-than keeps the earliest character when two are equally close; -1 is
            // returned for a null or empty string.
            for (var i = 0; i < str.Length; i++)
            {
                // Each character's position is offset by strPos, and distances are compared after
                // truncating both points to whole pixels.
                var currPos = text.FindCharacterPos((uint)i) + strPos;
                var dist = Helpers.GetDistanceSquared((int)targetPos.X, (int)targetPos.Y, (int)currPos.X, (int)currPos.Y);

                if (dist < lowest)
                {
                    lowest = dist;
                    index = i;
                }
            }

            return (index);
        }
    }
}
