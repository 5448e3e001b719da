using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using bounty1;
using Xunit;

namespace bounty1.Tests
{
    /// <summary>
    /// Command line, settings file, log, crash report, language. What needs a fresh
    /// process (window options, first start, -mod, a crash) runs the built exe as a child with a
    /// HOME of its own, so its settings folder starts empty and the shared one is left alone.
    /// </summary>
    public class ProgramTests
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        /// <summary>The game as a user starts it: mono bounty1.exe in a folder holding base/.</summary>
        sealed class Child : IDisposable
        {
            public readonly string Home = Path.Combine(Path.GetTempPath(), "expat-home-" + Guid.NewGuid().ToString("N"));
            public string Settings { get { return Path.Combine(Home, "My Games", "expat"); } }
            readonly StringBuilder output = new StringBuilder();
            string[] windowsBefore;
            Process process;

            public Child()
            {
                // The shared game keeps a client on the display: Xvfb resets when its last client
                // leaves, and a child connecting during the reset fails to open the display.
                GameHost.Start();
                Directory.CreateDirectory(Settings);
            }

            public void Start(string workDir, string args)
            {
                windowsBefore = Windows("--class", "Teltavel Engine");
                var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "bounty1.exe") + "\" " + args)
                {
                    UseShellExecute = false, WorkingDirectory = workDir,
                    RedirectStandardOutput = true, RedirectStandardError = true
                };
                info.EnvironmentVariables["HOME"] = Home;
                info.EnvironmentVariables["ALSOFT_DRIVERS"] = "null";
                process = Process.Start(info);
                DataReceivedEventHandler keep = (s, e) => { lock (output) output.AppendLine(e.Data); };
                process.OutputDataReceived += keep;
                process.ErrorDataReceived += keep;
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            public string Output { get { lock (output) return output.ToString(); } }
            public bool Running { get { return !process.HasExited; } }

            public string Log()
            {
                var path = Path.Combine(Settings, "log.txt");
                if (!File.Exists(path)) return string.Empty;
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }

            public void WaitFor(Func<bool> condition, string what, int seconds = 40)
            {
                for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end && !condition(); )
                {
                    Assert.True(Running, "the game ended before " + what + ":\n" + Output);
                    Thread.Sleep(100);
                }
                Assert.True(condition(), what + " not seen in " + seconds + " s:\n" + Log());
            }

            public void WaitLog(string line) { WaitFor(() => Log().Contains(line), "log line '" + line + "'"); }

            /// <summary>The game window this child opened (SFML names its class Teltavel Engine).</summary>
            public string Window()
            {
                string[] fresh = null;
                WaitFor(() => (fresh = Windows("--class", "Teltavel Engine").Except(windowsBefore).ToArray()).Length == 1, "its window");
                return fresh[0];
            }

            /// <summary>Left click at a screen point, held long enough for a frame to see it.</summary>
            public void Click(int x, int y)
            {
                GameHost.Xdo(string.Format("mousemove {0} {1}", x, y));
                Thread.Sleep(150);
                GameHost.Xdo("mousedown 1");
                Thread.Sleep(150);
                GameHost.Xdo("mouseup 1");
                Thread.Sleep(300);
            }

            public void Stop()
            {
                if (process != null && !process.HasExited)
                    process.Kill();
                if (process != null)
                    process.WaitForExit(5000);
                GameHost.Refocus();
            }

            public void Dispose()
            {
                Stop();
                try { Directory.Delete(Home, true); } catch (IOException) { }
            }
        }

        static string[] Windows(string by, string pattern)
        {
            return GameHost.Xdo(string.Format("search {0} \"{1}\"", by, pattern))
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>X, Y, WIDTH, HEIGHT of a window, as xdotool reports them.</summary>
        static int[] Geometry(string window)
        {
            var lines = GameHost.Xdo("getwindowgeometry --shell " + window).Split('\n');
            return new[] { "X=", "Y=", "WIDTH=", "HEIGHT=" }
                .Select(key => int.Parse(lines.First(l => l.StartsWith(key)).Substring(key.Length))).ToArray();
        }

        static string WindowName(string window) { return GameHost.Xdo("getwindowname " + window).Trim(); }

        // ---- command line ----

        [Fact]
        public void CommandLineSizesPlacesTurnsSoundOffAndAddsTheMod()
        {
            using (var child = new Child())
            {
                var mod = Path.Combine(child.Settings, "mods", "probe", "strings", "en");
                Directory.CreateDirectory(mod);
                File.WriteAllText(Path.Combine(mod, "strings.csv"), "\"gametitle\",\"Probe Hunter\"\n\"version\",\"2.0\"\n");

                child.Start(Bin, "-width 800 -height 600 -x 100 -y 50 -fullscreen 0 -framerate 30 -sound 0 -mod probe");
                var window = child.Window();
                child.WaitLog("AddScreen: bounty1.TitleScreen");
                Assert.Equal(new[] { 100, 50, 800, 600 }, Geometry(window));
                // The mod's strings.csv is read after base's and gives the window its title.
                child.WaitFor(() => WindowName(window) == "Probe Hunter", "the mod's game title");
                var log = child.Log();
                Assert.Contains(Path.Combine(mod, "strings.csv"), log);
                Assert.DoesNotContain("AudioManager: loaded", log);

                // GODSPEED (centre x 400, y height - 200) starts a run with sound off.
                Func<string[]> crashes = () => Directory.GetFiles(child.Settings, "crash*.txt");
                child.WaitFor(() =>
                {
                    child.Click(100 + 400, 50 + 400);
                    return child.Log().Contains("AddScreen: bounty1.Universescape") || crashes().Length > 0;
                }, "a new run");
                Thread.Sleep(1500);
                Assert.True(crashes().Length == 0, string.Join("\n", crashes().Select(File.ReadAllText)));
                Assert.True(child.Running, child.Output);
            }
        }

        [Fact]
        public void CommandLineParsing()
        {
            int value;
            string text;
            var args = new[] { "-WIDTH", "800", "-height", "tall", "-mod", "probe", "-x" };
            Assert.True(Helpers.ParseCommandline(args, "-width", out value));   // keys in any case
            Assert.Equal(800, value);
            Assert.False(Helpers.ParseCommandline(args, "-height", out value)); // not a number
            Assert.Equal(0, value);
            Assert.False(Helpers.ParseCommandline(args, "-x", out value));      // no value after it
            Assert.False(Helpers.ParseCommandline(args, "-y", out value));      // not given
            Assert.False(Helpers.ParseCommandline(null, "-width", out value));
            Assert.True(Helpers.ParseCommandline(args, "-mod", out text));
            Assert.Equal("probe", text);
            Assert.Equal(Path.Combine(GameHost.SettingsDirectory, "mods", "probe"), GameHost.Run(() => StorageManager.GetModFullPath("probe")));
        }

        // ---- settings file ----

        [Fact]
        public void SettingsFileIsWrittenWhenMissingAndReadOnTheNextStart()
        {
            using (var child = new Child())
            {
                var path = Path.Combine(child.Settings, "settings.txt");
                child.Start(Bin, "");
                // A fresh install starts fullscreen at the desktop's size.
                var desktop = GameHost.Xdo("getdisplaygeometry").Split().Where(s => s.Length > 0).Select(int.Parse).ToArray();
                Assert.Equal(new[] { 0, 0 }.Concat(desktop), Geometry(child.Window()));
                child.WaitLog("ScreenManager: setting up events.");
                child.Stop();
                var written = File.ReadAllText(path);
                foreach (var field in typeof(OptionsData).GetFields())
                    Assert.Matches("(?m)^" + field.Name + " +\\S+$", written);

                // The user edits the place and the window mode; the next start reads them, and a
                // size larger than the desktop falls back to 1024x768.
                File.WriteAllText(path, written.Replace("\r", "").Split('\n').Aggregate("", (all, line) =>
                    all + (line.StartsWith("videoWidth") ? "videoWidth          5000"
                         : line.StartsWith("screenPosX") ? "screenPosX          100"
                         : line.StartsWith("screenPosY") ? "screenPosY          50"
                         : line.StartsWith("fullscreen") ? "fullscreen          False" : line) + "\n"));
                child.Start(Bin, "");
                Assert.Equal(new[] { 100, 50, 1024, 768 }, Geometry(child.Window()));
                child.WaitLog("OptionsManager: done loading settings.");
                // The log holds this run only: its header starts the file afresh.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(child.Log(), "Starting game\\."));
            }
        }

        [Fact]
        public void SettingsRules()
        {
            GameHost.Start();
            var path = Path.Combine(GameHost.SettingsDirectory, "settings.txt");
            var backup = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                File.WriteAllText(path, string.Join("\n",
                    "VIDEOWIDTH 900",           // keys in any case
                    "videoheight\t700",         // tab separator
                    "videowidth 640",           // a repeated key: the first line wins
                    "vsync FALSE",              // bools: true/false in any case
                    "fullscreen 1",             // anything else keeps the default
                    "soundenabled no",
                    "musicvolume 5x",           // bad numbers keep the default
                    "soundvolume 42",
                    "screenposx",               // key only: invalid line, default
                    ""));
                var read = GameHost.Run(() => OptionsManager.ReadConfigFile());
                var fresh = new OptionsData();
                Assert.Equal(900, read.videoWidth);
                Assert.Equal(700, read.videoHeight);
                Assert.False(read.vSync);
                Assert.Equal(fresh.fullscreen, read.fullscreen);
                Assert.Equal(fresh.soundEnabled, read.soundEnabled);
                Assert.Equal(fresh.musicVolume, read.musicVolume);
                Assert.Equal(42, read.soundVolume);
                Assert.Equal(fresh.screenPosX, read.screenPosX);
                Assert.Contains("*** OptionsManager: Invalid line: screenposx", GameHost.Log());

                // A missing or empty file is written and the defaults are used for the run.
                File.WriteAllText(path, "");
                read = GameHost.Run(() => OptionsManager.ReadConfigFile());
                Assert.Equal(fresh.videoWidth, read.videoWidth);
                Assert.Contains("soundEnabled", File.ReadAllText(path));
            }
            finally
            {
                if (backup != null) File.WriteAllBytes(path, backup);
                else File.Delete(path);
            }
        }

        // ---- log ----

        [Fact]
        public void WriteLogGoesToTheLogFileAndTheDebugConsole()
        {
            GameHost.Start();
            var line = "ProgramTests line " + Guid.NewGuid();
            GameHost.Run(() => Helpers.WriteLog(line));
            Assert.Contains(line + Environment.NewLine, GameHost.Log());
            Assert.Equal(line, GameHost.Run(() => Globals.debugMessages.Last()));
        }

        // ---- crash report ----

        [Fact]
        public void CrashIsWrittenToTheFirstFreeFileShownAndAFailedSendEndsQuietly()
        {
            var game = Path.Combine(Path.GetTempPath(), "expat-game-" + Guid.NewGuid().ToString("N"));
            try
            {
                // A user's typo in base/textures.txt loses the cursor sprite, and the title screen throws.
                foreach (var dir in Directory.GetDirectories(Path.Combine(Bin, "base"), "*", SearchOption.AllDirectories))
                    Directory.CreateDirectory(dir.Replace(Bin, game));
                foreach (var file in Directory.GetFiles(Path.Combine(Bin, "base"), "*", SearchOption.AllDirectories))
                    File.Copy(file, file.Replace(Bin, game));
                var textures = Path.Combine(game, "base", "textures.txt");
                File.WriteAllText(textures, File.ReadAllText(textures).Replace("cursor sheet01 384 64 16 16", "cursor sheet01 384 64 sixteen 16"));
                File.WriteAllText(Path.Combine(game, "base", "names.txt"), "person {\nBob\n}\ncityname {\nFoo\n");

                using (var child = new Child())
                {
                    File.WriteAllText(Path.Combine(child.Settings, "crash0000.txt"), "an older report");
                    child.Start(game, "-width 1024 -height 768 -fullscreen 0 -framerate 30");
                    var report = Path.Combine(child.Settings, "crash0001.txt");
                    child.WaitFor(() => File.Exists(report), "crash0001.txt");
                    Assert.Equal("an older report", File.ReadAllText(Path.Combine(child.Settings, "crash0000.txt")));

                    string[] yes = null;
                    child.WaitFor(() => Windows("--name", "Catastrophic Error").Length > 0
                        && (yes = Windows("--name", "^Yes$")).Length > 0, "the crash dialog");
                    var text = File.ReadAllText(report);
                    Assert.StartsWith("\"System.NullReferenceException", text);
                    Assert.Contains("CursorManager", text);
                    Assert.Contains("Game1.Go", text);
                    Assert.Equal("Bounty Hunter Catastrophic Error", WindowName(Windows("--name", "Catastrophic Error")[0]));

                    // Yes sends the report; with no mail server the send fails, no "Message sent"
                    // box follows and the game ends without another exception.
                    GameHost.Xdo("mousemove --window " + yes[0] + " 20 10");
                    GameHost.Xdo("click 1");
                    for (var end = DateTime.Now.AddSeconds(30); DateTime.Now < end && child.Running; )
                        Thread.Sleep(100);
                    Assert.False(child.Running, "still running after Yes");
                    Assert.DoesNotContain("Unhandled", child.Output);
                    // The same send from the running game: it fails (no mail server) and says so.
                    Assert.False(GameHost.Run(() => Helpers.SendEmail("[test]", "body", null)));
                    Assert.Equal(2, Directory.GetFiles(child.Settings, "crash*.txt").Length);
                }

                // Its names.txt has an unclosed brace: the closed categories are kept, the open one is dropped.
                Assert.Equal(new[] { "Bob", "ERROR" }, GameHost.Run(() =>
                {
                    var cwd = Directory.GetCurrentDirectory();
                    Directory.SetCurrentDirectory(game);
                    try { var names = new NameGenerator(); return new[] { names.GetName("person"), names.GetName("cityname") }; }
                    finally { Directory.SetCurrentDirectory(cwd); }
                }));
            }
            finally
            {
                Directory.Delete(game, true);
            }
        }

        // ---- language ----

        [Fact]
        public void LocalizationRules()
        {
            GameHost.Start();
            var dir = Path.Combine(Path.GetTempPath(), "expat-strings-" + Guid.NewGuid().ToString("N"));
            var first = Path.Combine(dir, "first");
            var second = Path.Combine(dir, "second");
            Directory.CreateDirectory(Path.Combine(first, "strings", "xx"));
            Directory.CreateDirectory(Path.Combine(second, "strings", "xx"));
            File.WriteAllText(Path.Combine(first, "strings", "xx", "strings.csv"), string.Join("\r\n",
                "//comment,not a key",
                "  \"gametitle\" , \"First Hunter\"  ",
                "",
                "\"comma\",\"a, b\"",
                "\"lines\",\"one\\ntwo\"",
                "\"dup\",\"old\"",
                "\"dup\",\"new\""));
            File.WriteAllText(Path.Combine(second, "strings", "xx", "strings.csv"), "\"gametitle\",\"Second Hunter\"\n");
            try
            {
                Assert.Equal("en", GameHost.Run(() => Localization.GetUserLanguage()));
                var got = GameHost.Run(() =>
                {
                    Localization.LoadLanguage(new[] { first }, "xx");
                    var one = new[] { "gametitle", "comma", "lines", "dup", "//comment", "version" }.Select(Localization.Get).ToArray();
                    // A later folder's key replaces an earlier folder's; the others stay.
                    Localization.LoadLanguage(new[] { first, second, Path.Combine(dir, "none") }, "xx");
                    return one.Concat(new[] { "gametitle", "comma" }.Select(Localization.Get)).ToArray();
                });
                Assert.Equal(new[] { "First Hunter", "a, b", "one\ntwo", "new", "ERR: //comment", "ERR: version",
                                     "Second Hunter", "a, b" }, got);
            }
            finally
            {
                GameHost.Run(() => Localization.LoadLanguage(Globals.contentFolders, Globals.language));
                Directory.Delete(dir, true);
            }
        }
    }
}
