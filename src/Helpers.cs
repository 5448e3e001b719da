/*
 * Collects stateless game utilities in one static class. They cover clamping, interpolation and
 * easing of numbers, colours and vectors; random values drawn from one shared Random; distance,
 * angle, segment, polygon and 3D rotation maths; and parsing of whitespace-separated key/value
 * text that skips whole-line "//" comments. It also lists, reads, writes and compares files
 * relative to the working directory, and logs to the console, an in-game debug list and a log
 * file. Network helpers send error reports by email, upload mods, check for files on a server and
 * look up IP addresses. Many methods read shared state from Globals, InputManager or the current
 * OpenGL matrices, so they only give meaningful results once that state has been set up.
 */
using SFML.Graphics;
using SFML.Window;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;
using Tao.OpenGl;

namespace bounty1
{
    public static class Helpers
    {
        /// <summary>
        /// Shared generator used by every random helper here (GetRandomCardinal, RandInt,
        /// RandFloat, GetTriangleRandomPoint, GetRandomColor). Nothing in this class assigns it, so
        /// it must be set elsewhere before any of those helpers is called.
        /// </summary>
        public static System.Random random;

        #region PATHS
        private static System.Net.Security.RemoteCertificateValidationCallback certificateValidationCallback;

        /// <summary>
        /// Appends each segment to the current working directory with Path.Combine, so
        /// {"data","maps"} becomes the working directory followed by data and maps, joined with the
        /// platform separator. An empty array returns the working directory itself. A rooted
        /// segment makes Path.Combine discard everything before it.
        /// </summary>
        public static string ContentPath(string[] paths)
        {
            string gamepath = System.IO.Directory.GetCurrentDirectory();
            for (int i = 0; i < paths.Length; i++)
            {
                gamepath = Path.Combine(gamepath, paths[i]);
            }
            return gamepath;   
        }

        #endregion

        #region VALUE TRANSITIONS

        /// <summary>
        /// Moves a normalized 0..1 value by the fraction of transitionTime that elapsedTime covers,
        /// and clamps the result to [0,1]. The sign of transitionTime sets the direction. For
        /// example, elapsedTime 1, transitionTime -4 and baseValue 0.5 give a delta of 1/4 = 0.25,
        /// negated to -0.25, so the result is 0.25.
        /// </summary>
        public static float Transition(int elapsedTime, float baseValue, float transitionTime)
        {
            //no transition
            if (transitionTime == 0)
            {
                // A zero duration returns the value unchanged and never reaches the division by
                // seconds in GetDelta.
                return baseValue;
            }

            // GetDelta is given the magnitude only, so the ratio is always positive; the direction
            // is applied on the next step.
            float delta = Helpers.GetDelta(elapsedTime, Math.Abs(transitionTime));
            if (transitionTime < 0)
            {
                delta *= -1;
            }

            // The clamp keeps repeated per-frame calls pinned at 0 or 1 instead of overshooting
            // once the transition finishes.
            return Helpers.Clamp(baseValue + delta);
        }

        /// <summary>
        /// Limits a value to the unit range, as used for fades and transition progress.
        /// </summary>
        public static float Clamp(float baseValue)
        {
            baseValue = Math.Max(baseValue, 0);
            baseValue = Math.Min(baseValue, 1);
            return baseValue;
        }

        /// <summary>
        /// Max is applied before Min, so if min is larger than max the result is always max.
        /// </summary>
        public static float Clamp(float baseValue, float min, float max)
        {
            baseValue = Math.Max(baseValue, min);
            baseValue = Math.Min(baseValue, max);
            return baseValue;
        }

        /// <summary>
        /// Clamps in double precision, then the int cast truncates toward zero. For example, 3.9
        /// with bounds 0..10 gives 3, and -0.5 with bounds -1..1 gives 0.
        /// </summary>
        public static int Clamp(double baseValue, float min, float max)
        {
            baseValue = Math.Max(baseValue, min);
            baseValue = Math.Min(baseValue, max);
            return (int)baseValue;
        }
        /// <summary>
        /// Math.Max and Math.Min take the float overloads here because the bounds are floats, and
        /// the casts truncate. A min of 2.5 therefore lifts a value of 1 to 2, not 3.
        /// </summary>
        public static int Clamp(int baseValue, float min, float max)
        {
            baseValue = (int)Math.Max(baseValue, min);
            baseValue = (int)Math.Min(baseValue, max);
            return baseValue;
        }

        #endregion

        #region CONTENT PATHS

        /// <summary>
        /// Unlike the overload above, this builds a relative path that is not rooted at the working
        /// directory. Directories {"a","b"} and file "c.txt" give a, b and c.txt joined with the
        /// platform separator.
        /// </summary>
        public static string ContentPath(string[] directories, string file)
        {
            string gameFolder = string.Empty;
            for (int i = 0; i < directories.Length; i++)
            {
                gameFolder = Path.Combine(gameFolder, directories[i]);
            }
            return Path.Combine(gameFolder, file);            
        }

        #endregion
        /// <summary>
        /// random.Next(4) yields 0..3 with equal chance. Those values map in order to north, west,
        /// east and south, so each direction has probability one quarter.
        /// </summary>
        public static Cardinal GetRandomCardinal()
        {
            int roll = random.Next(4);
            if (roll == 0)
                return Cardinal.north;
            else if (roll == 1)
                return Cardinal.west;
            else if (roll == 2)
                return Cardinal.east;
            else return Cardinal.south;
        }
        #region TIMER SHORTHANDS

        /// <summary>
        /// The upper bound is exclusive: RandInt(0,3) returns 0, 1 or 2. Equal bounds return min,
        /// and min greater than max makes Random.Next throw.
        /// </summary>
        public static int RandInt(int min, int max)
        {
            return random.Next(min, max);
        }

        /// <summary>
        /// Returns a value in [0,1); exactly 1 never comes back.
        /// </summary>
        public static float RandFloat()
        {
            return (float)random.NextDouble();
        }

        /// <summary>
        /// Interpolates between the bounds with a uniform roll, then rounds to three decimals using
        /// banker's rounding. Rounding can land on maxValue itself: a roll of 0.9996 between 0 and
        /// 1 becomes 1.0.
        /// </summary>
        public static float RandFloat(float minValue, float maxValue)
        {
            float value = Lerp(minValue, maxValue, (float)random.NextDouble());
            value = (float)Math.Round(value, 3, MidpointRounding.ToEven);
            return value;
        }

        /// <summary>
        /// Oscillates between -amount and +amount as Globals.worldTimer advances. pulseSpeed scales
        /// the angular rate, so one full cycle takes 2π/pulseSpeed timer units.
        /// </summary>
        public static float Pulse(float amount, float pulseSpeed)
        {
            return (float)(amount * Math.Sin(Globals.worldTimer * pulseSpeed));
        }

        /// <summary>
        /// timerOffset shifts the phase, so several objects with the same speed can pulse out of
        /// step with each other.
        /// </summary>
        public static float Pulse(float amount, float pulseSpeed, float timerOffset)
        {
            return (float)(amount * Math.Sin((Globals.worldTimer + timerOffset) * pulseSpeed));
        }

        #endregion

        #region CONVERSION

        /// <summary>
        /// Multiplies by 180/π in double precision before narrowing to float; π maps to 180.
        /// </summary>
        public static float RadianToDegree(float angle)
        {
            return (float)(angle * (180.0 / Math.PI));
        }

        /// <summary>
        /// Inverse of RadianToDegree; 90 maps to about 1.5708.
        /// </summary>
        public static float DegreeToRadian(float degree)
        {
            return (float)(Math.PI * degree / 180.0);
        }

        #endregion


        /// <summary>
        /// Halves the configured video size. The division happens before the cast to float.
        /// </summary>
        public static Vector2f GetScreenCenter()
        {
            return new Vector2f((float)(Globals.optionsData.videoWidth / 2), (float)(Globals.optionsData.videoHeight / 2));
        }

        /// <summary>
        /// Wraps the current mouse coordinates held by InputManager in a vector, in the same space
        /// that RectContainsMouse tests against.
        /// </summary>
        public static Vector2f GetMouseCenter()
        {
            return new Vector2f(InputManager.MousePosX, InputManager.MousePosY);
        }

        #region COLORS

        /// <summary>
        /// Equivalent to the colour's RGB with alpha 0, meaning fully transparent.
        /// </summary>
        public static Color fadeColor(Color baseColor)
        {
            return fadeColor(baseColor, 0);
        }

        /// <summary>
        /// The start colour, blackColor, keeps the base RGB and only zeroes alpha, so interpolation
        /// changes alpha alone. For example, base alpha 200 at amount 0.25 gives alpha 50. Amount
        /// is clamped by the float Lerp.
        /// </summary>
        public static Color fadeColor(Color baseColor, float amount)
        {
            Color blackColor = new Color(baseColor.R, baseColor.G, baseColor.B, 0);
            return Lerp(blackColor, baseColor, amount);
        }

        /// <summary>
        /// Interpolates each channel as a float, and the byte cast truncates. For example, R going
        /// from 0 to 255 at 0.5 gives 127.5, stored as 127.
        /// </summary>
        public static Color Lerp(Color value1, Color value2, float amount)
        {
            byte r = (byte)Lerp(value1.R, value2.R, amount);
            byte g = (byte)Lerp(value1.G, value2.G, amount);
            byte b = (byte)Lerp(value1.B, value2.B, amount);
            byte a = (byte)Lerp(value1.A, value2.A, amount);

            return new Color(r,g,b,a);
        }        
        #endregion

        #region INTERPOLATION
        

        /// <summary>
        /// Interpolates X and Y independently with the clamped float Lerp, so the result always
        /// lies on the segment between the two vectors.
        /// </summary>
        public static Vector2f Lerp(Vector2f value1, Vector2f value2, float amount)
        {
            return new Vector2f(Lerp(value1.X, value2.X, amount), Lerp(value1.Y, value2.Y, amount));
        }

        /// <summary>
        /// Clamping amount prevents extrapolation: Lerp(10, 20, 1.5) returns 20, and a negative
        /// amount returns value1.
        /// </summary>
        public static float Lerp(float value1, float value2, float amount)
        {
            amount = Helpers.Clamp(amount, 0, 1);
            float difference = (value2 - value1);
            return value1 + amount * difference; 
        }

        /// <summary>
        /// Produces an overshoot "pop": the first 60% of the transition grows from minSize to
        /// maxSize, and the last 40% settles from maxSize to normalSize. For example, with min 0,
        /// max 1.2 and normal 1, transition 0.3 rescales to 0.5 and gives 0.6, while 0.8 rescales
        /// to (0.8-0.6)/0.4 = 0.5 and gives 1.1.
        /// </summary>
        public static float PopLerp(float minSize, float maxSize, float normalSize, float transition)
        {
            // Values at or beyond the ends snap to the final or starting size without entering
            // either phase.
            if (transition >= 1)
            {
                return normalSize;
            }

            if (transition <= 0)
            {
                return minSize;
            }   

            float pump1Transition = .6f;
            float pump2Transition = .4f;

            // Each phase rescales its part of the transition to 0..1, so the two Lerps meet at
            // maxSize exactly when transition reaches 0.6.
            if (transition < pump1Transition)
            {
                transition = transition / pump1Transition;
                return Lerp(minSize, maxSize, transition);
            }
            else
            {
                transition -= pump1Transition;
                transition = transition / pump2Transition;
                return Lerp(maxSize, normalSize, transition);
            }
        }

        /// <summary>
        /// Applies the Hermite ease over the unit range.
        /// </summary>
        public static float smoothstep(float input)
        {
            return smoothstep(0, 1, input);
        }

        /// <summary>
        /// Clamps the input, maps it to 0..1 within [min,max], then applies 3t²-2t³, which has zero
        /// slope at both ends. For example, min 0, max 10 and input 2.5 give t = 0.25 and a result
        /// of 0.0625 × 2.5 = 0.15625.
        /// </summary>
        public static float smoothstep(float min, float max, float input)
        {
            //clamp
            input = Clamp(input, min, max);

            float result = (input - min) / (max - min);
            return result * result * (3 - 2 * result);
        }

        #endregion


        #region DISTANCE/POINT CHECKS

        /// <summary>
        /// Returns elapsedTime divided by the duration in seconds, expressed in whatever units
        /// elapsedTime uses. For example, elapsedTime 3 over 1.5 seconds gives 2.
        /// </summary>
        public static float GetDelta(int elapsedTime, float seconds)
        {
            return (float)(elapsedTime / TimeSpan.FromSeconds(seconds).TotalSeconds);
        }

        /// <summary>
        /// Skips the square root so callers can compare against a squared radius. The arithmetic
        /// stays in int.
        /// </summary>
        public static int GetDistanceSquared(int startX, int startY, int endX, int endY)
        {
            int x = startX - endX;
            int y = startY - endY;
            return (x * x + y * y);
        }

        /// <summary>
        /// Tests an axis-aligned square rather than a circle, so it is cheaper than a true distance
        /// check but accepts corner points up to about 1.41 × distanceAmount away.
        /// System.Drawing.Rectangle.Contains includes the left and top edges and excludes the right
        /// and bottom ones: with end (10,10) and distance 5, x must be in [5,15).
        /// </summary>
        public static bool GetDistanceCheap(int startX, int startY, int endX, int endY, int distanceAmount)
        {
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(endX - distanceAmount, endY - distanceAmount, distanceAmount * 2, distanceAmount * 2);
            if (rect.Contains(startX, startY))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// All four bounds are exclusive, so a cursor exactly on an edge is outside. The parameter
        /// order is startX, endX, startY, endY, which differs from the other point helpers.
        /// </summary>
        public static bool IsPointInBox(int startX, int endX, int startY, int endY, int cursorX, int cursorY)
        {
            return (cursorX > startX && cursorX < endX && cursorY > startY && cursorY < endY);
        }

        /// <summary>
        /// Truncates both points to int before measuring, so (0.9,0) to (0,0) measures 0.
        /// </summary>
        public static float GetDistance2D(Vector2f point1, Vector2f point2)
        {
            return GetDistance2D((int)point1.X, (int)point1.Y, (int)point2.X, (int)point2.Y);
        }

        /// <summary>
        /// Differences are computed as doubles, so squaring them does not hit int range.
        /// </summary>
        public static float GetDistance2D(int point1X, int point1Y, int point2X, int point2Y)
        {
            double distanceX = point2X - point1X;
            double distanceY = point2Y - point1Y;
            return (float)Math.Sqrt((distanceX * distanceX) + (distanceY * distanceY));
        }

        /// <summary>
        /// Straight-line distance in three dimensions, using the same double-precision steps as the
        /// 2D version.
        /// </summary>
        public static float GetDistance3D(int point1X, int point1Y, int point1Z, int point2X, int point2Y, int point2Z)
        {
            double x = point2X - point1X;
            double y = point2Y - point1Y;
            double z = point2Z - point1Z;

            return (float)Math.Sqrt((x * x) + (y * y) + (z * z));
        }
        #endregion



        #region RADIANS AND ANGLES

        /// <summary>
        /// Atan2 returns an angle in (-π, π], where 0 points along +X and positive angles turn
        /// toward +Y. This is the convention GetAngledVector expects back.
        /// </summary>
        public static float GetVectorAngle(Vector2f position, Vector2f targetPosition)
        {
            //get the difference between the two vectors, which gives us one vector pointing from one to the other
            Vector2f diff = targetPosition - position;

            //then use atan2, which will give us the angle between vector(0, 0) and the result of the difference
            return (float)Math.Atan2(diff.Y, diff.X);
        }

        /// <summary>
        /// Integer differences are converted to float before Atan2, so the result matches the
        /// vector overload for whole-number positions.
        /// </summary>
        public static float GetVectorAngle(int positionX, int positionY, int targetX, int targetY)
        {
            //get the difference between the two vectors, which gives us one vector pointing from one to the other
            int diffX = targetX - positionX;
            int diffY = targetY - positionY;

            //then use atan2, which will give us the angle between vector(0, 0) and the result of the difference
            float angleX = diffX;
            float angleY = diffY;
            float angle = (float)(Math.Atan2(angleY, angleX));

            return angle;
        }

        /// <summary>
        /// Converts polar to Cartesian: the returned offset is (cos·distance, sin·distance). For
        /// example, distance 10 at angle π/2 gives about (0,10).
        /// </summary>
        public static Vector2f GetAngledVector(float distance, float angle)
        {
            Vector2f workingVector = new Vector2f(0, 0);
            workingVector.Y += (float)(Math.Sin(angle) * distance);
            workingVector.X += (float)(Math.Cos(angle) * distance);
            return workingVector;
        }

        //distance away from the tip, and at a radian angle
        public static Vector2f GetAngledVector(float baseX, float baseY, float angle)
        {
            // baseY is the distance along angle, and baseX is the distance along angle - 1.57,
            // roughly a right angle to one side. For example, angle 0, baseX 1 and baseY 2 give
            // about (2,-1).
            Vector2f workingVector = new Vector2f(0, 0);
            //forward cast
            workingVector.Y += (float)(Math.Sin(angle) * baseY);
            workingVector.X += (float)(Math.Cos(angle) * baseY);

            //sidecast
            workingVector.Y += (float)(Math.Sin((angle - 1.57f))) * baseX;
            workingVector.X += (float)(Math.Cos((angle - 1.57f))) * baseX;
            return workingVector;
        }

        #endregion

        #region  SMOOTH MOTION

        /// <summary>
        /// Wraps the gap between the angles into [-π, π], then moves the fraction transition of
        /// that gap from startAngle. Both branches reduce to startAngle minus angleDifference ×
        /// transition, with transition clamped by Lerp. For example, start 3.0 and target -3.0 give
        /// a raw gap of 6.0, wrapped to -0.283; at transition 0.5 the result is about 3.14,
        /// crossing the ±π seam instead of turning the long way. The result is not wrapped back
        /// into range.
        /// </summary>
        public static float TurnToFaceTransition(float startAngle, float targetAngle, float transition)
        {
            //angles can be outside the safe range?
            float angleDifference = startAngle - targetAngle;
            // Subtracting or adding full turns in loops handles angles any number of turns apart,
            // for example a gap of 7π wraps to π.
            while (angleDifference > Math.PI)
            {
                angleDifference -= (float)(Math.PI * 2.0);
            }

            while (angleDifference < -Math.PI)
            {
                angleDifference += (float)(Math.PI * 2.0);
            }

            // Lerp clamps transition, so max never exceeds the full gap.
            float max = Helpers.Lerp(0, angleDifference, transition);

            if (angleDifference < 0)
            {
                angleDifference = startAngle - Math.Min(max, -angleDifference);
                return angleDifference;
            }
            else
            {
                angleDifference = startAngle - Math.Min(max, angleDifference);
                return angleDifference;
            }
        }

        /// <summary>
        /// Wraps the gap as TurnToFaceTransition does, but scales the step by the remaining gap, so
        /// repeated calls ease out. For example, start 0, target 1 and turnRate 0.1 give 0.1; the
        /// next call from 0.1 steps 0.09.
        /// </summary>
        public static float TurnToFaceAngle(float startAngle, float targetAngle, float turnRate)
        {
            //angles can be outside the safe range?
            float angleDifference = startAngle - targetAngle;
            while (angleDifference > Math.PI)
            {
                angleDifference -= (float)(Math.PI * 2.0);
            }

            while (angleDifference < -Math.PI)
            {
                angleDifference += (float)(Math.PI * 2.0);
            }

            // Because the step is capped at the gap in each branch below, a turnRate of 1 or more
            // lands exactly on the target without overshooting.
            turnRate *= Math.Abs(angleDifference);

            // A negative difference means the target lies in the positive direction, so the step
            // is added; otherwise it is subtracted.
            if (angleDifference < 0)
            {
                angleDifference = startAngle + Math.Min(turnRate, -angleDifference);
                return angleDifference;
            }
            else
            {
                angleDifference = startAngle - Math.Min(turnRate, angleDifference);
                return angleDifference;
            }
        }
        #endregion


        /// <summary>
        /// Keys are looked up in lowercase, so the dictionary must store lowercase keys for
        /// mixed-case input to match. A null dictionary or a missing key returns -1, which callers
        /// can use as a "not found" index.
        /// </summary>
        public static int GetDictionaryIndex(string keyName, Dictionary<string, int> dictionary)
        {
            if (dictionary == null)
            {
                return -1;
            }

            int defIndex;
            if (dictionary.TryGetValue(keyName.ToLowerInvariant(), out defIndex))
            {
                return defIndex;
            }
            return -1;
        }
        

        /// <summary>
        /// Splits on CRLF or LF, trims every line, drops lines that are blank or whitespace-only,
        /// and joins the rest with Environment.NewLine, including one after the last line. For
        /// example, "a\n\n  b  " becomes "a" and "b", each followed by a newline.
        /// </summary>
        public static string RemoveEmptyLines(string inputstring)
        {
            if (string.IsNullOrEmpty(inputstring))
            {
                return string.Empty;
            }

            string returnstring = string.Empty;
            string[] stringlines = inputstring.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < stringlines.Length; i++)
            {
                stringlines[i] = stringlines[i].Trim();
                // RemoveEmptyEntries only drops truly empty pieces; whitespace-only lines are
                // empty only after trimming, which is why this second check is needed.
                if (stringlines[i].Length > 0)
                {
                    returnstring += stringlines[i] + Environment.NewLine;
                }
            }
            return returnstring;
        }

        /// <summary>
        /// Reads the whole file as text. Any failure, such as a missing file, a locked file or
        /// denied access, returns null instead of throwing, which callers can tell apart from an
        /// empty file's "".
        /// </summary>
        public static string GetFileContents(string filepath)
        {
            string filecontents = "";
            //read mod file
            try
            {
                using (FileStream filestream = File.Open(filepath, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader reader = new StreamReader(filestream))
                    {
                        filecontents = reader.ReadToEnd();
                    }
                }
            }
            catch
            {
                // The failure is logged only once the screen manager exists; failures before that
                // return null silently.
                if (Globals.screenManager != null)
                {
                    WriteLog("Error: cannot access " + filepath);
                }
                return null;
            }
            return filecontents;
        }

        /// <summary>
        /// Parses configuration text. CommentStrip removes blank and "//" lines, GetKeyValue splits
        /// each line at its first space or tab, and keys are lowercased. keys[i] pairs with
        /// values[i]. For example, "// hdr\nName  Bob Smith\nname x\nflag" gives key "name" with
        /// value "Bob Smith"; the duplicate and the single-word line are ignored. Empty input, or
        /// input that is only comments, returns false with both arrays null.
        /// </summary>
        public static bool GetKeyValues(string rawContents, out string[] keys, out string[] values)
        {
            keys = null;
            values = null;

            if (string.IsNullOrEmpty(rawContents))
            {
                return false;
            }

            string[] fileLines = CommentStrip(rawContents);
            if (fileLines == null)
            {
                return false;
            }

            if (fileLines.Length <= 0)
            {
                return false;
            }

            List<string> keylist = new List<string>();
            List<string> valuelist = new List<string>();
            for (int i = 0; i < fileLines.Length; i++)
            {
                string keyName;
                string value;
                if (GetKeyValue(fileLines[i], out keyName, out value))
                {
                    keyName = keyName.ToLowerInvariant();
                    // The first occurrence of a key wins; later lines with the same key, in any
                    // letter case, are skipped.
                    if (keylist.Contains(keyName))
                    {
                        continue;
                    }
                    keylist.Add(keyName);
                    valuelist.Add(value);
                }
            }
            // True is returned even when no line had a key and a value, in which case both arrays
            // are empty rather than null.
            keys = keylist.ToArray();
            values = valuelist.ToArray();
            return true;
        }

        /// <summary>
        /// Splits one trimmed line at its earliest space or tab. The key is everything before that
        /// point and the value is the trimmed rest, which may itself contain spaces. For example,
        /// "speed\t 12 5" gives key "speed" and value "12 5". A line with no whitespace, or one
        /// that is only whitespace, returns false.
        /// </summary>
        private static bool GetKeyValue(string rawLine, out string keyName, out string value)
        {
            keyName = null;
            value = null;

            if (string.IsNullOrEmpty(rawLine))
            {
                return false;
            }

            rawLine = rawLine.Trim();

            int spaceIndex = rawLine.IndexOf(' ');
            int tabIndex = rawLine.IndexOf('\t');

            if (spaceIndex < 0 && tabIndex < 0)
            {
                return false;
            }

            int splitIndex;
            // When a line has both separators, the one that appears first decides the split, so
            // "a\tb c" gives key "a" and value "b c".
            if (spaceIndex >= 0 && tabIndex >= 0)
            {
                splitIndex = Math.Min(spaceIndex, tabIndex);
            }
            else if (spaceIndex >= 0)
            {
                splitIndex = spaceIndex;
            }
            else
            {
                splitIndex = tabIndex;
            }
            value = rawLine.Remove(0, splitIndex);
            value = value.Trim();

            keyName = rawLine.Substring(0, splitIndex);
            keyName = keyName.Trim();
            return true;
        }

        /// <summary>
        /// Builds a relative path from the base folders followed by the segments of rawValue. For
        /// example, base {"mods","mymod"} and raw "art/ sprites " give mods, mymod, art and sprites
        /// joined with the platform separator. With no base folders and an empty value, the result
        /// is "".
        /// </summary>
        public static string GetAssetFolders(string rawValue, string[] baseFolders)
        {
            List<string> directoryList = new List<string>();
            if (baseFolders != null)
            {
                for (int i = 0; i < baseFolders.Length; i++)
                {
                    directoryList.Add(baseFolders[i]);
                }
            }

            string[] folderNames = GetAssetFolders(rawValue);
            if (folderNames != null)
            {
                for (int i = 0; i < folderNames.Length; i++)
                {
                    directoryList.Add(folderNames[i]);
                }
            }

            string directoryPath = string.Empty;

            for (int i = 0; i < directoryList.Count; i++)
            {
                directoryPath = Path.Combine(directoryPath, directoryList[i]);
            }

            return directoryPath;
        }
        
        /// <summary>
        /// Accepts either slash style. Doubled slashes produce empty pieces, which are dropped, and
        /// each remaining segment is trimmed. Null or empty input returns null, which the public
        /// overload treats as no extra folders.
        /// </summary>
        private static string[] GetAssetFolders(string rawValue)
        {
            if (string.IsNullOrEmpty(rawValue))
            {
                return null;
            }

            string[] ret = rawValue.Split(new string[] { "\\", "/" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = ret[i].Trim();
            }

            return ret;
        }

        /// <summary>
        /// The search folder is the working directory plus "/" plus directory. fileExtension is
        /// given without a dot, so "txt" searches "*.txt". Only bare file names are returned; a
        /// missing folder returns null, and a folder with no matches returns an empty array.
        /// </summary>
        public static string[] GetFileNames(string directory, string fileExtension)
        {
            string searchFolderPath = System.IO.Directory.GetCurrentDirectory() + "/" + directory;
            DirectoryInfo dInfo = new DirectoryInfo(searchFolderPath);

            if (!dInfo.Exists)
            {
                return null;
            }

            FileInfo[] fileInfo = dInfo.GetFiles("*." + fileExtension);

            string[] fileNames = new string[fileInfo.Length];
            for (int i = 0; i < fileInfo.Length; i++)
            {
                fileNames[i] = fileInfo[i].Name;
            }
            return fileNames;
        }

        /// <summary>
        /// Same lookup as above without an extension filter, so every file in the folder is
        /// returned by name only.
        /// </summary>
        public static string[] GetFileNames(string directory)
        {
            string searchFolderPath = System.IO.Directory.GetCurrentDirectory() + "/" + directory;
            DirectoryInfo dInfo = new DirectoryInfo(searchFolderPath);

            if (!dInfo.Exists)
            {
                return null;
            }

            FileInfo[] fileInfo = dInfo.GetFiles();

            string[] fileNames = new string[fileInfo.Length];
            for (int i = 0; i < fileInfo.Length; i++)
            {
                fileNames[i] = fileInfo[i].Name;
            }
            return fileNames;
        }

        /// <summary>
        /// Differs from GetFileNames by returning each match's full path, ready to open directly.
        /// </summary>
        public static string[] GetFiles(string directory, string fileExtension)
        {
            string searchFolderPath = System.IO.Directory.GetCurrentDirectory() + "/" + directory;
            DirectoryInfo dInfo = new DirectoryInfo(searchFolderPath);

            if (!dInfo.Exists)
            {
                return null;
            }

            FileInfo[] fileInfo = dInfo.GetFiles("*." + fileExtension);

            List<string> filenames = new List<string>(fileInfo.Length);
            for (int i = 0; i < fileInfo.Length; i++)
            {
                filenames.Add(fileInfo[i].FullName);
            }
            return filenames.ToArray();
        }


        /// <summary>
        /// A zero-length vector is returned as it is rather than divided by zero, so callers get
        /// (0,0) back, not NaN.
        /// </summary>
        public static Vector2f normalize(Vector2f source)
        {
            float length = (float)Math.Sqrt((source.X * source.X) + (source.Y * source.Y));
            if (length != 0)
                return new Vector2f(source.X / length, source.Y / length);
            else return source;
        }

        /// <summary>
        /// Scalar product of two 2D vectors; for unit vectors it equals the cosine of the angle
        /// between them.
        /// </summary>
        private static float DotProduct(float x1, float y1, float x2, float y2)
        {
            return x1 * x2 + y1 * y2;
        }



        //angle from faceing of the first target's facing to a seccond target
        public static float GetDotAngle(Vector2f originPos, Vector2f originFacing, Vector2f targetPos)
        {
            // originFacing is a point, not a direction: both vectors are measured from originPos
            // and normalized. Acos of their dot product gives an unsigned angle from 0 to π. For
            // example, origin (0,0), facing point (1,0) and target (0,5) give π/2.
            Vector2f vectorA = normalize(originFacing - originPos);
            Vector2f vectorB = normalize(targetPos - originPos);

            return (float)Math.Acos(DotProduct(vectorA.X, vectorA.Y, vectorB.X, vectorB.Y));
        }

        /// <summary>
        /// Builds a point 64 units ahead along originFacing (radians) and reuses the point-based
        /// overload. Because both vectors are normalized, the 64 does not affect the result. The
        /// angle has no sign; GetLinePointIsLeft can tell the side.
        /// </summary>
        public static float GetDotAngle(Vector2f originTile, float originFacing, Vector2f targetTile)
        {
            Vector2f posForward = new Vector2f(originTile.X, originTile.Y) + Helpers.GetAngledVector(64f, originFacing); 
            return GetDotAngle(new Vector2f(originTile.X, originTile.Y), posForward, new Vector2f(targetTile.X, targetTile.Y));
        }

        /// <summary>
        /// Upper-cases only the first character and leaves the rest as it is, so "hELLO" becomes
        /// "HELLO". Null or empty input returns "".
        /// </summary>
        public static string GetSentenceCase(string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return string.Empty;
            }

            txt = char.ToUpper(txt[0]) + txt.Substring(1);
            return txt;
        }

        /// <summary>
        /// Truncates the ratio to a whole percentage, held at 99 until progress reaches totalTime.
        /// For example, 0.999 of 1 shows 99, and exactly 1 of 1 shows 100. Progress past the total
        /// is not capped: 1.5 of 1 gives 150.
        /// </summary>
        public static int GetPercentile(float progress, float totalTime)
        {
            float decimalVal = progress / totalTime;
            int percentile = (int)(decimalVal * 100);
            if (progress < totalTime)   //allows for 100% to show if any progress is made
            {
                percentile = System.Math.Min(percentile, 99);   //cap the percentage at 99% unless we have completed
            }
            return percentile;
        }

        /// <summary>
        /// Takes a 1-based month. Any value outside 1..12 returns "".
        /// </summary>
        public static string GetMonthNameShort(int index)
        {
            switch (index)
            {
                case 1:
                    return "JAN";
                case 2:
                    return "FEB";
                case 3:
                    return "MAR";
                case 4:
                    return "APR";
                case 5:
                    return "MAY";
                case 6:
                    return "JUN";
                case 7:
                    return "JUL";
                case 8:
                    return "AUG";
                case 9:
                    return "SEP";
                case 10:
                    return "OCT";
                case 11:
                    return "NOV";
                case 12:
                    return "DEC";
            }
            return "";
        }

        /// <summary>
        /// Constant platform tag, used in the error email's version line and the log header.
        /// </summary>
        public static string GetPlatform()
        {
            return "PC";
        }

        /// <summary>
        /// Shows a blocking Yes/No dialog that names the localized game title. Only on Yes does it
        /// send the report, synchronously, because a null handler is passed. The confirmation
        /// appears only if SendEmail returned true; a failed send gives no message.
        /// </summary>
        public static void ErrorReport(string bodyText)
        {
            string question = string.Format("{0} has encountered a catastrophic error:\n\n{1}\n\n\nSend this error report to TeltavelGames.example?", Localization.Get("gametitle"),  bodyText);
            string caption = string.Format("{0} catastrophic error", Localization.Get("gametitle"));
            if (System.Windows.Forms.MessageBox.Show(question, caption, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {
                string subject = string.Format("[{0} crash]", Localization.Get("gametitle"));
                if (SendEmail(subject, bodyText, null))
                    System.Windows.Forms.MessageBox.Show("Message has been sent to TeltavelGames.example", "Message sent");
            }
        }

        /// <summary>
        /// Composes the body from the platform, the localized version, the name of the top screen
        /// ("NULL" before the screen manager exists) and bodyText, then sends it over SMTP on port
        /// 587 with SSL. Any exception while building or sending returns false.
        /// </summary>
        public static bool SendEmail(string subject, string bodyText, System.Net.Mail.SendCompletedEventHandler completeHandler)
        {
            try
            {
                MailMessage message = new MailMessage();
                message.From = new MailAddress("test@test.com");
                message.To.Add(new MailAddress("bugreport@blendogames.example"));
                message.Subject = subject;

                string plat = GetPlatform();
                string version = plat + " v" + Localization.Get("version");
                message.Body = version + "\n\n";

                string topScreen = string.Empty;
                if (Globals.screenManager != null)
                {
                    topScreen = Globals.screenManager.GetTopscreenName();
                }
                else
                {
                    topScreen = "NULL";
                }
                message.Body += string.Format("Current screen: {0}\n\n", topScreen);
                message.Body += bodyText;


                SmtpClient client = new SmtpClient();
                client.Host = "smtp.gmail.com";
                client.Port = 587;
                client.EnableSsl = true;
                client.Credentials = new NetworkCredential("<smtp-user>", "<smtp-password>");

                // With a handler, the send starts asynchronously and true is returned straight
                // away. True then only means the send began; the outcome arrives in the handler.
                if (completeHandler != null)
                {
                    client.SendCompleted += completeHandler;
                    client.SendAsync(message, null);                
                }
                else
                {
                    client.Send(message);
                }               
                return true;
            }
            catch
            {
            }
            return false;
        }


        /// <summary>
        /// Treats a successful DNS lookup of a fixed host as proof of connectivity. The lookup
        /// blocks the caller, and any exception, such as no network or an unknown host, returns
        /// false.
        /// </summary>
        public static bool IsNetworkAvailable()
        {
            try
            {
                System.Net.IPHostEntry addrs = System.Net.Dns.GetHostEntry("www.blendogames.example");
                if (addrs != null)
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Splits the text into lines and writes each with WriteLine. Line endings therefore become
        /// the writer's newline, a final newline is always added, and an existing file is
        /// overwritten. Any IO failure inside the try returns false.
        /// </summary>
        public static bool WriteTextFile(string textContents,  string fullPath)
        {
            string[] lines = textContents.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            try
            {
                using (StreamWriter outputFile = new StreamWriter(fullPath))
                {
                    for (int i = 0; i < lines.Length; i++)
                    {
                        outputFile.WriteLine(lines[i]);
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Finds the value after keyName with the string overload, then converts it with
        /// Convert.ToInt32. A missing key, a missing value or a non-numeric value returns false and
        /// leaves intValue at 0.
        /// </summary>
        public static bool ParseCommandline(string[] args, string keyName, out int intValue)
        {
            intValue = 0;
            string stringVal;
            if (ParseCommandline(args, keyName, out stringVal))
            {
                try
                {
                    intValue = Convert.ToInt32(stringVal);
                    return true;
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// Matches keyName case-insensitively and returns the argument that follows it. For
        /// example, {"-port","8080"} searched for "-PORT" yields "8080". A key in last position has
        /// no value, so the search continues to any later occurrence before returning false.
        /// </summary>
        public static bool ParseCommandline(string[] args, string keyName, out string stringValue)
        {
            stringValue = string.Empty;
            if (args == null || args.Length <= 0)
            {
                return false;
            }

            for (int i = 0; i < args.Length; i++)
            {
                if (string.Compare(keyName, args[i], true) == 0)
                {
                    if (i + 1 <= args.Length - 1)
                    {
                        stringValue = args[i + 1];
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks connectivity first, then posts the mod file to the upload endpoint with the name
        /// and a hash id in the query string. An empty response means success. A response
        /// containing "exists" shows a name-taken popup. Any other non-empty response returns false
        /// without a popup. Network and request failures play an error sound and show a popup.
        /// </summary>
        public static bool UploadMod(string modname, string filepath)
        {
            if (!IsNetworkAvailable())
            {
                AudioManager.PlaySound("clickerror");
                Popup popup = new Popup("NETWORK PROBLEM", "Please check your network connection.");
                Globals.screenManager.AddScreen(popup);
                return false;
            }

            string key = "<mod-upload-key>";
            // Spaces become underscores before hashing, and the same underscored name goes into
            // the URL, so the id is computed over exactly the name that is sent.
            modname = modname.Replace(' ', '_');
            string hashstring = hashString(modname + key);
            string result = string.Empty;

            try
            {
                System.Net.WebClient client = new System.Net.WebClient();
                //always UTF8 encode our names... this might cause issues.
                client.Headers.Add("Charset", "text/html; charset=UTF-8");
                // Upload the file to the URL.
                string url = string.Format("http://www.blendogames.example/atomzombiesmasher/upload.php?modname={0}&id={1}", modname, hashstring);
                // UploadFile sends the file as a POST form upload, and the server's reply body
                // comes back as bytes, decoded next as UTF-8.
                byte[] responseArray = client.UploadFile(url, "POST", filepath);
                result = System.Text.Encoding.UTF8.GetString(responseArray, 0, responseArray.Length);
                result = result.Trim();
            }
            catch
            {
                AudioManager.PlaySound("clickerror");
                string caption = "There was a problem uploading your mod.";
                Popup popup = new Popup("UPLOAD ERROR", caption);
                Globals.screenManager.AddScreen(popup);
                return false;
            }

            if (string.IsNullOrEmpty(result))
            {
                return true;
            }

            if (result.Contains("exists"))
            {
                AudioManager.PlaySound("clickerror");
                string caption = string.Format("A mod named \"{0}\" already exists on our server.\n\nPlease choose a different name for your mod. Open your mod's manifest.txt file and edit its MODNAME.", modname);
                Popup popup = new Popup("MOD ALREADY EXISTS", caption);
                Globals.screenManager.AddScreen(popup);
            }
            return false;
        }

        /// <summary>
        /// Computes MD5 over the ASCII bytes of the input and writes each byte as two lowercase hex
        /// digits, giving 32 characters. ASCII encoding turns non-ASCII characters into '?' before
        /// hashing.
        /// </summary>
        private static string hashString(string _value)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider x = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] bs = System.Text.Encoding.ASCII.GetBytes(_value);
            bs = x.ComputeHash(bs);
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            foreach (byte b in bs)
            {
                s.Append(b.ToString("x2").ToLower());
            }
            return s.ToString();
        }

        /// <summary>
        /// Turns a CRLF-separated server listing into names. Each line is trimmed and empty lines
        /// are dropped. The last four characters of every remaining line are removed on the
        /// assumption that it ends in ".txt". For example, "alpha.txt\r\nbeta.txt\r\n" gives
        /// {"alpha","beta"}. Only CRLF splits lines; LF-only text stays one entry.
        /// </summary>
        public static string[] ParseServerModList(string rawContent)
        {
            if (string.IsNullOrEmpty(rawContent))
            {
                return null;
            }

            string[] lines = rawContent.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            List<string> modList = new List<string>();
            for (int i = 0; i < lines.Length; i++)
            {
                modList.Add(lines[i].Trim());
            }

            string suffix = ".txt";
            // Walking backwards lets RemoveAt delete entries without skipping the one that shifts
            // into the freed slot.
            for (int i = modList.Count - 1; i >= 0; i--)
            {
                if (modList[i].Length <= 0)
                {
                    modList.RemoveAt(i);
                    continue;
                }
                modList[i] = modList[i].Remove(modList[i].Length - suffix.Length, suffix.Length);
                modList[i] = modList[i].Trim();
            }
            return modList.ToArray();
        }

        /// <summary>
        /// Sends a HEAD request, so only headers are fetched. True requires a positive reported
        /// content length, so a zero or unreported length counts as absent. Error responses throw
        /// inside the request and return false.
        /// </summary>
        public static bool FileExistsOnServer(string fileUrl)
        {
            // Create a web request for the specified file. 
            try
            {
                WebRequest req = WebRequest.Create(new Uri(fileUrl));
                req.Method = "HEAD";

                using (WebResponse resp = req.GetResponse())
                {
                    if (resp.ContentLength > 0)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        //remove empty lines AND comment lines
        public static string[] CommentStrip(string fileContents)
        {
            // Only lines whose trimmed text starts with "//" are treated as comments; a "//" later
            // in a line stays part of that line. Comment lines are blanked here and removed by the
            // array overload.
            string[] fileLines = fileContents.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < fileLines.Length; i++)
            {
                fileLines[i] = fileLines[i].Trim();
                if (fileLines[i].StartsWith("//"))
                {
                    fileLines[i] = string.Empty;
                    continue;
                }
            }
            return CommentStrip(fileLines);
        }

        /// <summary>
        /// Keeps non-null, non-empty entries in their original order, without trimming them.
        /// </summary>
        public static string[] CommentStrip(string[] fileLines)
        {
            List<string> fileList = new List<string>();
            for (int i = 0; i < fileLines.Length; i++)
            {
                if (string.IsNullOrEmpty(fileLines[i]))
                {
                    continue;
                }
                fileList.Add(fileLines[i]);
            }
            return fileList.ToArray();
        }

        /// <summary>
        /// Counts lines ignoring blank ones. If that count is within maxLines, the original string
        /// is returned untouched, blank lines included. Otherwise the first maxLines non-blank
        /// lines are rebuilt, each ending in "\n". For example, "a\n\nb\nc" with max 2 gives
        /// "a\nb\n".
        /// </summary>
        public static string StringLineLimit(string baseString, int maxLines)
        {
            if (string.IsNullOrEmpty(baseString))
            {
                return string.Empty;
            }

            string[] fileLines = baseString.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (fileLines.Length <= maxLines)
            {
                return baseString;
            }

            string changed = string.Empty;
            for (int i = 0; i < Math.Min(fileLines.Length, maxLines); i++)
            {
                changed = changed + fileLines[i] + "\n";
            }

            return changed;
        }

        /// <summary>
        /// Plays a sound and opens the store page. If the browser cannot be launched, a popup tells
        /// the player where to unlock the full game instead.
        /// </summary>
        public static void OnBuyGame()
        {
            AudioManager.PlaySound("cheering");
            bool result = Helpers.OpenBrowser("https://secure.bmtmicro.com/servlets/Orders.ShoppingCart?CID=<vendor-id>&PRODUCTID=<product-id>");
            if (!result)
            {
                Popup popup = new Popup("TELTAVEL GAMES", "Visit blendogames.example to unlock the full game!");
                Globals.screenManager.AddScreen(popup);
            }
        }

        /// <summary>
        /// Leaves fullscreen first by clearing the option and rebuilding the window, so the browser
        /// is not hidden behind the game. The option stays off afterwards. Process.Start with a URL
        /// opens it in the default handler. Any exception, including one from the window change,
        /// returns false.
        /// </summary>
        public static bool OpenBrowser(string url)
        {           
            try
            {
                if (Globals.optionsData.fullscreen)
                {
                    Globals.optionsData.fullscreen = false;
                    Globals.screenManager.ChangeAppWindow(false, null);
                }

                System.Diagnostics.Process.Start(url);
                return true;
            }
            catch
            {
                return false;
            }
        }       

        /// <summary>
        /// Returns the first IPv4 address in this host's DNS entry as text, or "" if the entry
        /// lists only other address families.
        /// </summary>
        public static string GetLocalIP()
        {
            string hostname = System.Net.Dns.GetHostName();
            System.Net.IPHostEntry localhost = System.Net.Dns.GetHostEntry(hostname);

            string result = string.Empty;

            foreach (System.Net.IPAddress ip in localhost.AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    result = ip.ToString();
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Tries each lookup service in order and returns the first response body decoded as UTF-8,
        /// without trimming, so a trailing newline can remain. If every request fails, it returns
        /// "".
        /// </summary>
        public static string GetExternalIP()
        {
            System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
            WebClient wc = new WebClient();
            string[] urlList = new string[] { "http://whatismyip.com/automation/n09230945.asp", "http://icanhazip.com", "http://showip.codebrainz.ca"};
            string IP;
            for (int i = 0; i < urlList.Length; i++)
            {
                try
                {
                    IP = utf8.GetString(wc.DownloadData(urlList[i]));
                }
                catch
                {
                    continue;
                }
                return IP;
            }            
            return string.Empty;
        }

        #region SCREEN AND WORLD TRANSLATION

        /// <summary>
        /// Casts a ray through the screen point and returns where it meets the z = 0 plane. The
        /// current OpenGL modelview, projection and viewport are read, so the world camera must be
        /// active when this is called. Screen y is flipped because OpenGL's viewport origin is at
        /// the bottom left.
        /// </summary>
        public static Vector2f GetWorldFromScreen(int x, int y)
        {
            double tmpX, tmpY, rx, ry, rz, rx2, ry2, rz2, r;
            double[] mvmatrix = new double[16];
            double[] projmatrix = new double[16];
            int[] viewport = new int[4];
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mvmatrix);
            Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, projmatrix);
            Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);

            // Depth 0 unprojects onto the near plane and depth 1 onto the far plane; the two
            // results define the ray.
            Glu.gluUnProject(x, viewport[3] - y, 0, mvmatrix, projmatrix, viewport, out rx, out ry, out rz);
            Glu.gluUnProject(x, viewport[3] - y, 1, mvmatrix, projmatrix, viewport, out rx2, out ry2, out rz2);

            rx = rx2 - rx;
            ry = ry2 - ry;
            rz = rz2 - rz;

            // Solves far + r·direction for z = 0. For example, near z 10 and far z -90 give a
            // direction z of -100 and r = 90/-100 = -0.9, so far z plus 90 reaches 0.
            r = (0 - rz2) / rz;
            tmpX = rx2 + r * rx;
            tmpY = ry2 + r * ry;

            return new Vector2f((float)tmpX, (float)tmpY);
        }

        /// <summary>
        /// Projects a world point through the current OpenGL matrices and viewport. The depth
        /// result is discarded.
        /// </summary>
        public static Vector2f GetScreenFromWorld(float worldCoordsX, float worldCoordsY, float WorldCoordsZ)
        {
            double screenCoordsX;
            double screenCoordsY;
            double screenCoordsZ;

            double[] mvmatrix = new double[16];
            double[] projmatrix = new double[16];
            int[] viewport = new int[4];

            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mvmatrix);
            Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, projmatrix);
            Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);

            Glu.gluProject(worldCoordsX, worldCoordsY, WorldCoordsZ, mvmatrix, projmatrix, viewport, out screenCoordsX, out screenCoordsY, out screenCoordsZ);
            // Converts OpenGL's bottom-up y into window coordinates with the origin at the top.
            screenCoordsY = -screenCoordsY + viewport[3];

            return new Vector2f((float)screenCoordsX, (float)screenCoordsY);
        }

        #endregion

        /// <summary>
        /// Projects the circle centre onto the segment, clamps the parameter to [0,1] to find the
        /// closest point on the segment, and compares squared distance with squared radius. For
        /// example, segment (0,0)-(10,0) and circle (12,1) with radius 2.5 give t = 1.2, clamped to
        /// 1, closest point (10,0), distance² 5 ≤ 6.25, so the result is true.
        /// </summary>
        public static bool IntersectCircleSegment(Vector2f circlePosition, float circleRadius,
                                                Vector2f lineStart, Vector2f lineEnd) 
        {
            Vector2f v = lineEnd - lineStart;
            Vector2f u = circlePosition - lineStart;
            float t = DotProduct(u.X, u.Y, v.X, v.Y) / DotProduct(v.X, v.Y, v.X, v.Y);

            if (t < 0)
                t = 0;
            if (t > 1)
                t = 1;
            Vector2f p = lineStart + t * v;
            
            Vector2f d = circlePosition - p;
            float distLength = DotProduct(d.X, d.Y, d.X, d.Y);

            return (distLength <= circleRadius * circleRadius);
        }

        /// <summary>
        /// Logs the text, then blocks with a message box until the user dismisses it.
        /// </summary>
        public static void WriteLogError( string text)
        {
            WriteLog(text, false);
            System.Windows.Forms.MessageBox.Show(text);
        }
        public static void WriteLog(string text)
        {
            WriteLog(text, false);
        }

        /// <summary>
        /// Always writes to the console, and adds to the in-game debug list once the screen manager
        /// exists. With header true, log.txt in the settings directory is recreated, discarding
        /// earlier content, and a line with the date, time, platform and culture name is written
        /// before the text. Otherwise the text is appended. The file is opened and closed on every
        /// call.
        /// </summary>
        public static void WriteLog(string text, bool header)
        {
            Console.WriteLine(text);
            if (Globals.screenManager != null)
            {
                Globals.debugMessages.Add(text);
            }
            string appdir = StorageManager.GetSettingsDirectory();
            string logFile = Path.Combine(appdir, "log.txt");
            if (header)
            {
                using (StreamWriter outputFile = File.CreateText(logFile))
                {
                    string date = string.Format("{0} {1}, {2} {3}  {4}  {5}", 
                        Helpers.GetMonthNameShort(System.DateTime.Now.Month), 
                        System.DateTime.Now.Day, 
                        System.DateTime.Now.Year, 
                        Helpers.GetTimeOfDay(), 
                        Helpers.GetPlatform(), 
                        System.Globalization.CultureInfo.CurrentCulture.DisplayName);
                    outputFile.WriteLine(date);
                }
            }

            using (StreamWriter outputFile = File.AppendText(logFile))
            {
                outputFile.WriteLine(text);
            }

            
        }

        #region LOGGING SYSTEM INFORMATION

        /// <summary>
        /// Collects OpenGL, processor, OS and display details into one log entry. The GL queries
        /// need a current rendering context. Each helper returns "???" on failure, so one
        /// unavailable item does not stop the entry from being written.
        /// </summary>
        public static void AddLogSysInfo()
        {
            string info = string.Format("Vendor: {0}\nRenderer: {1}\nVersion: {2}\nShader version: {3}\nProcessor: {4}\nOS: {5}\nOS info: {6}\nResolution: {7}\nMonitor count: {8}",
                                                GetGlString(Gl.GL_VENDOR),
                                                GetGlString(Gl.GL_RENDERER),
                                                GetGlString(Gl.GL_VERSION),
                                                GetGlString(Gl.GL_SHADING_LANGUAGE_VERSION),
                                                GetProcessorInfo(),
                                                GetOS(),
                                                getOSInfo(),
                                                GetResolution(),
                                                GetMonitorCount());
            WriteLog(info);
        }

        /// <summary>
        /// Joins the two processor-architecture environment variables with " // ", for example "x86
        /// // AMD64" when both are set. If neither is set, or reading them throws, it returns
        /// "???".
        /// </summary>
        private static string GetProcessorInfo()
        {
            string info = string.Empty;
            try
            {
                string proc1 = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
                string proc2 = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");

                if (!string.IsNullOrEmpty(proc1))
                {
                    info += proc1 + " // ";
                }
                if (!string.IsNullOrEmpty(proc2))
                {
                    info += proc2;
                }
            }
            catch{}


            if (string.IsNullOrEmpty(info))
            {
                return "???";
            }

            return info;
        }

        /// <summary>
        /// Returns the runtime's full OS description string, or "???" if reading it throws.
        /// </summary>
        private static string GetOS()
        {
            try
            {
                OperatingSystem os = System.Environment.OSVersion;
                return os.ToString();
            }
            catch
            {
                return "???";
            }
        }


        /// <summary>
        /// Maps the platform and version numbers to a Windows edition name, prefixes "Windows" and
        /// appends any service pack. Under NT, any 6.x other than 6.0 is reported as "7". A major
        /// version not listed, or a non-Windows platform, yields "".
        /// </summary>
        private static string getOSInfo()
        {
            //Get Operating system information.
            OperatingSystem os = Environment.OSVersion;
            //Get version information about the os.
            Version vs = os.Version;

            //Variable to hold our return value
            string operatingSystem = "";

            if (os.Platform == PlatformID.Win32Windows)
            {
                //This is a pre-NT version of Windows
                switch (vs.Minor)
                {
                    case 0:
                        operatingSystem = "95";
                        break;
                    case 10:
                        if (vs.Revision.ToString() == "2222A")
                            operatingSystem = "98SE";
                        else
                            operatingSystem = "98";
                        break;
                    case 90:
                        operatingSystem = "Me";
                        break;
                    default:
                        break;
                }
            }
            else if (os.Platform == PlatformID.Win32NT)
            {
                switch (vs.Major)
                {
                    case 3:
                        operatingSystem = "NT 3.51";
                        break;
                    case 4:
                        operatingSystem = "NT 4.0";
                        break;
                    case 5:
                        if (vs.Minor == 0)
                            operatingSystem = "2000";
                        else
                            operatingSystem = "XP";
                        break;
                    case 6:
                        if (vs.Minor == 0)
                            operatingSystem = "Vista";
                        else
                            operatingSystem = "7";
                        break;
                    default:
                        break;
                }
            }

            //Make sure we actually got something in our OS check
            //We don't want to just return " Service Pack 2" or " 32-bit"
            //That information is useless without the OS version.
            if (operatingSystem != "")
            {
                //Got something.  Let's prepend "Windows" and get more info.
                operatingSystem = "Windows " + operatingSystem;

                //See if there's a service pack installed.
                if (os.ServicePack != "")
                {
                    //Append it to the OS name.  i.e. "Windows XP Service Pack 3"
                    operatingSystem += " " + os.ServicePack;
                }
            }

            return operatingSystem;
        }

        /// <summary>
        /// Reports 32 when the architecture variable is missing or starts with "x86" in any case,
        /// and 64 for anything else.
        /// </summary>
        private static int getOSArchitecture()
        {
            string pa = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            return ((string.IsNullOrEmpty(pa) || string.Compare(pa, 0, "x86", 0, 3, true) == 0) ? 32 : 64);
        }

        /// <summary>
        /// Reads the primary monitor's size as "widthxheight", for example "1920x1080", or "???" if
        /// it cannot be read.
        /// </summary>
        private static string GetResolution()
        {
            try
            {
                int nWidth = SystemInformation.PrimaryMonitorSize.Width;
                int nHeight = SystemInformation.PrimaryMonitorSize.Height;
                return string.Format("{0}x{1}", nWidth, nHeight);
            }
            catch
            {
                return "???";
            }
        }

        /// <summary>
        /// Returns the number of attached monitors as text, or "???" if it cannot be read.
        /// </summary>
        private static string GetMonitorCount()
        {
            try
            {
                return SystemInformation.MonitorCount.ToString();
            }
            catch
            {
                return "???";
            }
        }

        /// <summary>
        /// Wraps glGetString so a missing context or entry point yields "???" instead of an
        /// exception in the log.
        /// </summary>
        private static string GetGlString(int stringtype)
        {
            try
            {
                return Gl.glGetString(stringtype);
            }
            catch
            {
                return "???";
            }
        }


        /// <summary>
        /// Formats the current time on a 12-hour clock: hour 0 shows as 12 am, hour 12 as 12 pm and
        /// hour 13 as 1 pm. Minutes always have two digits.
        /// </summary>
        private static string GetTimeOfDay()
        {
            string timeofday = string.Empty;
            int time;
            DateTime now = System.DateTime.Now;
            time = now.TimeOfDay.Hours;
            if (time >= 12)
            {
                timeofday = "pm";               
            }
            else
            {
                timeofday = "am";
            }

            if (time > 12)
            {
                time -= 12;
            }
            else if (time == 0)
            {
                time = 12;
            }
            
            return string.Format("{0}:{1} {2}", time,  System.DateTime.Now.ToString("mm"), timeofday);
        }

        #endregion

        /// <summary>
        /// Integer approximation of Euclidean distance: roughly (1007·larger + 441·smaller)/1024,
        /// with a correction near the diagonal. For example, (0,0)-(3,4): 4028 - 160 + 1323 + 512 =
        /// 5703, shifted right by 10 gives 5. (0,0)-(100,0) gives 98. With ShortcutsBeyond &gt; 0,
        /// if either axis difference exceeds it, the larger difference alone is returned.
        /// </summary>
        public static int ApproxDistanceBetweenPointsFast(int P1x, int P1y, int P2x, int P2y, int ShortcutsBeyond)
        {
            int a, b;
            a = P1x - P2x;
            b = P1y - P2y;

            // get absolute values
            if (a < 0) a = -a;
            if (b < 0) b = -b;

            if (ShortcutsBeyond > 0)
            {
                if (a > ShortcutsBeyond || b > ShortcutsBeyond)
                {
                    // use a shortcut if the difference is large on either axis
                    // returns the plain difference of the larger axis.
                    if (a > b)
                        return a;
                    else
                        return b;
                }
            }

            // sort them into c and d
            long c, d;

            // The larger axis difference goes into d and the smaller into c, so the weights below
            // apply regardless of direction.
            if (a < b)
            {
                c = (long)a;
                d = (long)b;
            }
            else
            {
                c = (long)b;
                d = (long)a;
            }

            // mulx d by 1007 and c by 441
            long dx1007 = d * 1007L;
            long cx0441 = c * 441L;

            // (d<<5)+(d<<3) is 40·d, which lowers the major-axis weight from 1007 to 967 when d is
            // less than 16·c.
            if (d < (c << 4))
            {
                // while in theory this should give accurate results
                // 16*c is right down the middle of the octants
                // smaller means it's at the far edge of the middle of the octants
                dx1007 -= ((d << 5) + (d << 3));
            }

            // add to get distance
            int result = (int)((dx1007 + cx0441 + 512L) >> 10);

            if (result < 0)
                return -result;
            else
                return result;
        }

        /// <summary>
        /// True only when name contains every filter string, compared case-sensitively. A null or
        /// empty name, a null filter or an empty filter array means no filtering and returns true.
        /// </summary>
        public static bool NameContainsText(string[] filter, string name)
        {
            if (string.IsNullOrEmpty(name) || filter == null)
            {
                return true;
            }
            for (int i = 0; i < filter.Length; i++)
            {
                if (!name.Contains(filter[i]))
                {
                    return false;
                }
            }
            return true;                    
        }

        /// <summary>
        /// Rotates about the X axis: x stays, and y and z mix by cos and sin. A zero angle returns
        /// the inputs exactly instead of passing them through rounding trigonometry.
        /// </summary>
        public static void RotatePitch(float X, float Y, float Z, float radians, out float x, out float y, out float z)
        {
            if (radians == 0)
            {
                x = X;
                y = Y;
                z = Z;
                return;
            }

            float w = (float)System.Math.Cos(radians);
            float h = (float)System.Math.Sin(radians);

            x = X;
            y = ((Y * w) + (Z * h));
            z = ((Y * -h) + (Z * w));
        }

        /// <summary>
        /// Rotates about the Y axis: y stays, and x and z mix. The sign pattern matches
        /// RotatePitch, with x in place of y.
        /// </summary>
        public static void RotateRoll(float X, float Y, float Z, float radians, out float x, out float y, out float z)
        {
            if (radians == 0)
            {
                x = X;
                y = Y;
                z = Z;
                return;
            }

            float w = (float)System.Math.Cos(radians);
            float h = (float)System.Math.Sin(radians);

            x = (X * w) + (Z * h);
            y = Y;
            z = (X * -h) + (Z * w);
        }

        /// <summary>
        /// Rotates about the Z axis: z stays, and x and y mix. For example, (1,0,0) by π/2 gives
        /// about (0,-1,0).
        /// </summary>
        public static void RotateYaw(float X, float Y, float Z, float radians, out float x, out float y, out float z)
        {
            if (radians == 0)
            {
                x = X;
                y = Y;
                z = Z;
                return;
            }

            float w = (float)System.Math.Cos(radians);
            float h = (float)System.Math.Sin(radians);

            x = (X * w) + (Y * h);
            y = (X * -h) + (Y * w);
            z = Z;
        }

        /// <summary>
        /// Offsets to the four edge-adjacent grid cells, without diagonals or the centre.
        /// </summary>
        public static Vector2i[] surroundingFourway = new Vector2i[4] { new Vector2i(-1, 0), new Vector2i(0, 1), new Vector2i(0, -1), new Vector2i(1, 0) };

        /// <summary>
        /// Offsets to all eight neighbouring cells, listed in rows from y +1 to y -1, without the
        /// centre.
        /// </summary>
        public static Vector2i[] surroundingEightway = new Vector2i[8] { new Vector2i(-1, 1), new Vector2i(0, 1), new Vector2i(1, 1), 
                                                                        new Vector2i(-1, 0),                new Vector2i(1, 0), 
                                                                        new Vector2i(-1,-1), new Vector2i(0,-1), new Vector2i(1,-1) };

        /// <summary>
        /// Same rows as surroundingEightway with (0,0) added in the middle, so loops over it visit
        /// the centre cell too.
        /// </summary>
        public static Vector2i[] surroundingNineway = new Vector2i[9] { new Vector2i(-1, 1), new Vector2i(0, 1), new Vector2i(1, 1), 
                                                                        new Vector2i(-1, 0),   new Vector2i(0, 0), new Vector2i(1, 0), 
                                                                        new Vector2i(-1,-1), new Vector2i(0,-1), new Vector2i(1,-1) };


        /// <summary>
        /// Gives the same four offsets as surroundingFourway in a different order: 0 is (0,-1), 1
        /// is (-1,0) and 2 is (1,0). Every other index, negatives included, returns (0,1).
        /// </summary>
        public static Vector2i GetSurroundingCross(int index)
        {
            switch (index)
            {
                case 0:
                    return new Vector2i(0, -1);
                case 1:
                    return new Vector2i(-1, 0);
                case 2:
                    return new Vector2i(1, 0);
                default:
                    return new Vector2i(0, 1);      //seems backwards but isn't!
            }
        }

        /// <summary>
        /// Truncates both float points to int, then uses GetDistanceFast with the same shortcut
        /// threshold.
        /// </summary>
        public static int GetDistanceFastVec2f(Vector2f point1, Vector2f point2, int ShortcutsBeyond)
        {
            return GetDistanceFast((int)point1.X, (int)point1.Y, (int)point2.X, (int)point2.Y, ShortcutsBeyond);
        }

        /// <summary>
        /// Same octagonal approximation as ApproxDistanceBetweenPointsFast. For example,
        /// (0,0)-(5,5) gives 6775 - 200 + 2205 + 512 = 9292, shifted right by 10 gives 9, against
        /// an exact 7.07. The approximation overestimates near the diagonal.
        /// </summary>
        public static int GetDistanceFast(int P1x, int P1y, int P2x, int P2y, int ShortcutsBeyond)
        {
            int a, b;
            a = P1x - P2x;
            b = P1y - P2y;

            // get absolute values
            if (a < 0) a = -a;
            if (b < 0) b = -b;

            if (ShortcutsBeyond > 0)
            {
                if (a > ShortcutsBeyond || b > ShortcutsBeyond)
                {
                    // use a shortcut if the difference is large on either axis
                    // returns the plain difference of the larger axis.
                    if (a > b)
                        return a;
                    else
                        return b;
                }
            }

            // sort them into c and d
            long c, d;

            if (a < b)
            {
                c = (long)a;
                d = (long)b;
            }
            else
            {
                c = (long)b;
                d = (long)a;
            }

            // mulx d by 1007 and c by 441
            long dx1007 = d * 1007L;
            long cx0441 = c * 441L;

            if (d < (c << 4))
            {
                // while in theory this should give accurate results
                // 16*c is right down the middle of the octants
                // smaller means it's at the far edge of the middle of the octants
                dx1007 -= ((d << 5) + (d << 3));
            }

            // add to get distance
            int result = (int)((dx1007 + cx0441 + 512L) >> 10);

            if (result < 0)
                return -result;
            else
                return result;
        }

        /// <summary>
        /// Runs the cheap length check first and hashes only when the sizes match. Both files are
        /// then hashed with the platform's default HashAlgorithm and the hex strings compared.
        /// Missing or locked files throw, because no exception is caught here.
        /// </summary>
        public static bool CompareFiles(string fileName1, string fileName2)
        {
            // Check if the size and date are the same..)
            if (CompareFileSizes(fileName1, fileName2))
            {
                // Open the two files.
                System.Security.Cryptography.HashAlgorithm hasher = System.Security.Cryptography.HashAlgorithm.Create();
                byte[] hash1;
                byte[] hash2;
                using (FileStream fs1 = new FileStream(fileName1, FileMode.Open))
                using (FileStream fs2 = new FileStream(fileName2, FileMode.Open))
                {
                    // Read and compute hash codes
                    hash1 = hasher.ComputeHash(fs1);
                    hash2 = hasher.ComputeHash(fs2);
                }
                // Compare hash codes
                return BitConverter.ToString(hash1) == BitConverter.ToString(hash2);
            }
            return false;
        }


        /// <summary>
        /// RandInt's upper bound is exclusive, so each colour channel falls in 0..253. Alpha is
        /// always fully opaque.
        /// </summary>
        public static Color GetRandomColor()
        {
            return new Color((byte)RandInt(0,254), (byte)RandInt(0, 254), (byte)RandInt(0, 254), 255);
        }

        /// <summary>
        /// Only file lengths are compared; contents and timestamps are not read. A missing file
        /// makes FileInfo.Length throw.
        /// </summary>
        private static bool CompareFileSizes(string fileName1, string fileName2)
        {
            bool result = true;
            // Compare the sizes
            FileInfo fi = new FileInfo(fileName1);
            FileInfo fi2 = new FileInfo(fileName2);
            if (fi.Length != fi2.Length)
            {
                result = false;
            }
            return result;
        }

        #region collisions and line segments

        /// <summary>
        /// Tests the mouse against the shape's position minus its origin, extended by its size,
        /// with edges inclusive. Rotation and scale are not taken into account.
        /// </summary>
        public static bool RectContainsMouse(RectangleShape shape)
        {
            if (InputManager.MousePosX >= shape.Position.X - shape.Origin.X && InputManager.MousePosX <= shape.Position.X - shape.Origin.X + shape.Size.X)
            {
                if (InputManager.MousePosY >= shape.Position.Y - shape.Origin.Y && InputManager.MousePosY <= shape.Position.Y - shape.Origin.Y + shape.Size.Y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Bool-only form of GetLineIntersectionPoint that throws away the crossing point.
        /// </summary>
        public static bool GetLineIntersection(Vector2f line1Start, Vector2f line1End, Vector2f line2Start, Vector2f line2end)
        {
            Vector2f intersectPoint;
            return GetLineIntersectionPoint(line1Start, line1End, line2Start, line2end, out intersectPoint);
        }

        /// <summary>
        /// Solves both segments parametrically, with t along line1 and s along line2; both in [0,1]
        /// means the segments cross. For example, (0,0)-(10,0) and (5,-5)-(5,5) give a denominator
        /// of 100, s = 0.5 and t = 0.5, so the point is (5,0). Parallel segments make the
        /// denominator zero; float division then gives infinity or NaN, the range test fails and
        /// false is returned.
        /// </summary>
        public static bool GetLineIntersectionPoint(Vector2f line1Start, Vector2f line1End, Vector2f line2Start, Vector2f line2end, out Vector2f intersectionPoint)
        {
            intersectionPoint = new Vector2f();
            //Line1
            float A1 = line1End.X - line1Start.X;
            float B1 = line1End.Y - line1Start.Y;

            //Line2
            float A2 = line2end.X - line2Start.X;
            float B2 = line2end.Y - line2Start.Y;

            //Find intersection Pt between the 2 segments

            float s = (-B1 * (line1Start.X - line2Start.X) + A1 * (line1Start.Y - line2Start.Y)) / (-A2 * B1 + A1 * B2);
            float t = (A2 * (line1Start.Y - line2Start.Y) - B2 * (line1Start.X - line2Start.X)) / (-A2 * B1 + A1 * B2);

            if (s >= 0 && s <= 1 && t >= 0 && t <= 1)
            {
                //Check to see if they intercept
                float intX = line1Start.X + (t * A1);
                float intY = line1Start.Y + (t * B1);

                intersectionPoint = new Vector2f(intX, intY);
                return true;
            }
            return false;
        }

        //returns the point on a line segment closest to pt.
        public static Vector2i GetPointOnLine(Vector2i pt1, Vector2i pt2, Vector2i pt)
        {
            // Projects pt onto the infinite line through pt1 and pt2. If the projection lies
            // inside the box spanned by the endpoints, that point is returned truncated to int;
            // otherwise the nearer endpoint is returned. For example, pt1 (0,0), pt2 (10,0) and pt
            // (15,3) project to x = 15, outside the box, so pt2 is returned. Identical endpoints
            // return pt1 before any division.
            bool bOnSegment = false;
            Vector2f ontheLineSlop = new Vector2f(0, 0);

            if (pt1.Y == pt2.Y && pt1.X == pt2.X)
            {
                return pt1;
            }

            double a = (pt.Y - pt1.Y) * (pt2.Y - pt1.Y) + (pt.X - pt1.X) * (pt2.X - pt1.X);
            double b = System.Math.Pow(pt2.Y - pt1.Y, 2) + System.Math.Pow(pt2.X - pt1.X, 2);
            a = a / b;

            ontheLineSlop.Y = (float)(pt1.Y + a * (pt2.Y - pt1.Y));
            ontheLineSlop.X = (float)(pt1.X + a * (pt2.X - pt1.X));

            double ptylow = System.Math.Min(pt1.Y, pt2.Y);
            double ptyhigh = System.Math.Max(pt1.Y, pt2.Y);
            double ptxlow = System.Math.Min(pt1.X, pt2.X);
            double ptxhigh = System.Math.Max(pt1.X, pt2.X);

            bOnSegment = ((ontheLineSlop.Y >= ptylow && ontheLineSlop.Y <= ptyhigh) && (ontheLineSlop.X >= ptxlow && ontheLineSlop.X <= ptxhigh));

            if (!bOnSegment)
            {
                // Endpoint distances use the fast approximation with a 1024 shortcut threshold, so
                // far-off points are compared by their larger axis difference.
                int distA = GetDistanceFast(pt1.X, pt1.Y, pt.X, pt.Y, 1024);
                int distB = GetDistanceFast(pt2.X, pt2.Y, pt.X, pt.Y, 1024);
                if (distA < distB)
                {
                    return pt1;
                }
                else
                {
                    return pt2;
                }
            }

            return new Vector2i((int)ontheLineSlop.X, (int)ontheLineSlop.Y);
        }

        /// <summary>
        /// Averages each coordinate, giving the point halfway between the two.
        /// </summary>
        public static Vector2f GetLineMidpoint(Vector2f point1, Vector2f point2)
        {
            float newX = (point1.X + point2.X) / 2;
            float newY = (point1.Y + point2.Y) / 2;
            return new Vector2f(newX, newY);
        }
        #endregion

        #region TRIANGLES / POLYGONS / SETS OF POINTS

        /// <summary>
        /// returns a random point within a given triangle.
        /// </summary>
        public static Vector2f GetTriangleRandomPoint(Vector2f A, Vector2f B, Vector2f C)
        {
            // Folding any pair with r1 + r2 > 1 back into the lower half keeps the barycentric
            // weights non-negative. This makes the samples uniform over the triangle, not
            // clustered toward one vertex.
            float r1 = RandFloat();
            float r2 = RandFloat();

            if (r1 + r2 > 1)
            {
                r1 = 1 - r1;
                r2 = 1 - r2;
            }

            float r3 = 1 - r1 - r2;

            float sampleX = r1 * A.X + r2 * B.X + r3 * C.X;
            float sampleY = r1 * A.Y + r2 * B.Y + r3 * C.Y;

            return new Vector2f(sampleX, sampleY);
        }

        /// <summary>
        /// Checks the sign of the 2D cross product of the line direction and the vector to
        /// targetPoint. Strictly positive means true, so points exactly on the line return false.
        /// </summary>
        public static bool GetLinePointIsLeft(Vector2f lineStart, Vector2f lineEnd, Vector2f targetPoint)
        {
            return ((lineEnd.X - lineStart.X) * (targetPoint.Y - lineStart.Y) - (lineEnd.Y - lineStart.Y) * (targetPoint.X - lineStart.X) > 0);
        }

        /// <summary>
        /// gets area of a polygon
        /// </summary>
        public static float GetPolygonArea(List<Vector2f> polygonPoints)
        {
            // Shoelace formula: sums the cross terms of each edge, wrapping from the last point to
            // the first through the modulo, halves the total and drops the sign, so winding order
            // does not matter. For example, the square (0,0),(2,0),(2,2),(0,2) sums to 8 and gives
            // area 4. An empty list gives 0.
            int i, j;
            double area = 0;

            for (i = 0; i < polygonPoints.Count; i++)
            {
                j = (i + 1) % polygonPoints.Count;
                area += polygonPoints[i].X * polygonPoints[j].Y;
                area -= polygonPoints[i].Y * polygonPoints[j].X;
            }

            area /= 2;
            return (float)(area < 0 ? -area : area);
        }

        /// <summary>
        /// Copies the shape's points as stored in the shape, before its transform, so the area
        /// ignores position, rotation and scale.
        /// </summary>
        public static float GetPolygonArea(ConvexShape shape)
        {
            List<Vector2f> pointsList = new List<Vector2f>();
            for (uint i = 0; i < shape.GetPointCount(); i++)
            {
                pointsList.Add(shape.GetPoint(i));
            }
            return GetPolygonArea(pointsList);
        }

        /// <summary>
        /// Tests against the shape's stored points, so testPoint must be in the shape's local
        /// coordinates.
        /// </summary>
        public static bool GetPointInPolygon(ConvexShape polygon, Vector2f testPoint)
        {
            List<Vector2f> pointsList = new List<Vector2f>();
            for (int i = 0; i < polygon.GetPointCount(); i++)
            {
                pointsList.Add(polygon.GetPoint((uint)i));
            }
            return GetPointInPolygon(pointsList, testPoint);
        }

        /// <summary>
        /// Even-odd ray cast: c flips for each edge that crosses the horizontal line through
        /// testPoint to its left. The half-open Y test counts a shared vertex only once and ensures
        /// the two Y values differ before dividing. j trails i, so the first edge runs from the
        /// last point to the first. For example, the square (0,0),(2,0),(2,2),(0,2) with test point
        /// (1,1) gets one crossing, at x = 0, so the result is true.
        /// </summary>
        public static bool GetPointInPolygon(List<Vector2f> points, Vector2f testPoint)
        {
            bool c = false;
            int j = points.Count - 1;
            for (int i = 0; i < points.Count; i++)
            {
                if(   (points [i].Y < testPoint.Y && points [j].Y >= testPoint.Y)
                || ( points [j].Y < testPoint.Y && points [i].Y >= testPoint.Y))
                {
                    if (points [i].X + (testPoint.Y - points[i].Y)/(points [j].Y - points [i].Y)*(points [j].X-points[i].X)<testPoint.X) 
                    {
                        c = !c;
                    }
                }
                j = i;
            }
            return c;
        }


        #endregion

        /// <summary>
        /// Wraps rotation minus target into [-π, π]. For example, rotation 0.1 and target 6.2 give
        /// -6.1, plus 2π, which is about 0.183.
        /// </summary>
        public static float GetAngleDifference(float rotation, float target)
        {
            float angleDiff = rotation - target;
            while (angleDiff > Math.PI)
            {
                angleDiff -= (float)(Math.PI * 2.0);
            }

            while (angleDiff < -Math.PI)
            {
                angleDiff += (float)(Math.PI * 2.0);
            }
            return angleDiff;
        }

        /// <summary>
        /// Uses the same wrapped difference as GetAngleDifference. True means the difference is
        /// zero or positive, so decreasing the rotation turns toward the target; false means
        /// increasing it does. This matches the sign choice in TurnToFaceAngle.
        /// </summary>
        public static bool TurnToFace(float rotation, float target)
        {
            //angles can be outside the safe range?
            float angleDiff = rotation - target;
            while (angleDiff > Math.PI)
            {
                angleDiff -= (float)(Math.PI * 2.0);
            }

            while (angleDiff < -Math.PI)
            {
                angleDiff += (float)(Math.PI * 2.0);
            }

            if (angleDiff < 0)
            {
                return false;
            }
            return true;
        }

        #region TIMING AND CALENDAR AND DATE

        /// <summary>
        /// Treats date as a day count on a 360-day calendar of twelve 30-day months, giving 1-based
        /// day and month in the output. For example, 400 with defaultyear 1 gives year offset 1 and
        /// remainder 40, so month index 1 and day 10, formatted as "FEB 11, 2".
        /// </summary>
        public static string ParseDate(int date, int defaultyear)
        {
            int year = date / 360;  //360 = 12 months  * 30 days
            int num = date;
            if (year > 0)
            {
                num -= (year * 360);  //remove year,
            }

            // Month is 0-based here; the +1 when formatting turns it into GetMonthNameShort's
            // 1-based index.
            int month = num / 30;

            int day = date;
            if (year > 0)
            {
                day -= (year * 360);  //remove year,
            }

            if (month > 0)
            {
                day -= (month * 30);  //remove month
            }
            return string.Format("{0} {1}, {2}", Helpers.GetMonthNameShort(month + 1), day + 1, year + defaultyear);        
        }

        /// <summary>
        /// Converts minutes since midnight to a 12-hour string. For example, 0 gives "12:00 AM",
        /// 750 gives "12:30 PM" because hour 12 is kept, and 1439 gives "11:59 PM".
        /// </summary>
        public static string ParseTime(int time)
        {
            int numHour = time / 60;
            if (numHour <= 0)
            {
                numHour = 12;
            }
            else if (numHour > 12)
            {
                numHour -= 12;
            }
            int numMinutes = time % 60;
            string timemode = (time >= 60 * 12) ? "PM" : "AM";
            return string.Format("{0}:{1} {2}", numHour, numMinutes.ToString("D2"), timemode);
        }

        /// <summary>
        /// Returns whole hours on a 24-hour scale, truncating minutes, so 1439 gives 23.
        /// </summary>
        public static int ParseTimeHour(int time)
        {
            int numHour = time / 60;
            return numHour;
        }
        #endregion

        /// <summary>
        /// Maps value linearly onto min..max without clamping. For example, min 5 and max 15 give
        /// 0.5 for 10 and 1.5 for 20. The division is done in float, so equal min and max produce
        /// infinity or NaN rather than an exception.
        /// </summary>
        public static float GetNormalizedValue(int min, int max, int value)
        {
            value -= min;
            max -= min;
            return (float)value / max;
        }
        /// <summary>
        /// Drops the last two digits toward zero: 256 gives 200, and because C# remainder keeps the
        /// dividend's sign, -256 gives -200.
        /// </summary>
        public static int RoundToHundreds(int value)
        {
            int remainder = value % 100;
            value -= remainder;
            return value;
        }
    }
}
