/*
 * Static shared state that every screen reads and writes directly: the active universe and planet
 * scenes, the player and ship, the bounty jobs and buddies, the clock values, options and the
 * screen manager. Planetscape, for example, sets `planetscape` to itself when it is built.
 * `Initialize` creates only the debug message list, so the other reference fields stay null until
 * something assigns them.
 */
using SFML.Graphics;
using SFML.Window;
using System.Collections.Generic;

namespace bounty1
{
    public static class Globals
    {
        public const int TILESIZE = 32;
        public const int MAXPLAYERS = 9;
        public const string BASEDIR = "base";

        public const int DEFAULTYEAR = 1970;

        public static Universescape universescape;
        public static Planetscape planetscape;
        public static Player player;
        public static Ship ship;
        public static NameGenerator nameGenerator;
        public static List<BountyJob> bountyjobs;
        public static int date;     // number of days since 1/1/1970?
        public static int time;
        public static bool didContactTutorial = false;
        public static List<NPC_Buddy> buddies;

        public static int spaceStationLastBountyCount;

        public static OptionsData optionsData;
        public static string language;
        public static string[] contentFolders;

        public static float worldTimer;

        public static List<string> debugMessages;
        public static ScreenManager screenManager;

        public static void Initialize()
        {
            debugMessages = new List<string>();
        }

        /// <summary>
        /// Forwards the lookup to `ManifestManager.GetValue` and returns an untyped object, so each
        /// caller has to cast the result to the type it expects.
        /// </summary>
        public static object Parm(Parm parmname)
        {
            return ManifestManager.GetValue(parmname);
        }

        public static SFML.Graphics.Color BUTTONCOLOR = new SFML.Graphics.Color(200, 90, 0);
        public static SFML.Graphics.Color BUTTONHOVERCOLOR = new SFML.Graphics.Color(255, 150, 60);
    }
}
