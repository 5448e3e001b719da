using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using bounty1;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace bounty1.Tests
{
    /// <summary>
    /// Runs one game for the whole test run, the way Game1.Go starts it, on a thread of its own
    /// (the window's GL context belongs to that thread). Tests step its frames and drive it with
    /// real X input through xdotool, so the game's own InputManager reads the input.
    /// Needs a display (xvfb-run) and xdotool.
    /// </summary>
    public static class GameHost
    {
        public const int FRAME = 33;
        public static readonly string[] Args = { "-width", "1024", "-height", "768", "-fullscreen", "0" };

        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static bool started;

        static GameHost()
        {
            var thread = new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.Start();
        }

        public static string SettingsDirectory { get { return Run(() => StorageManager.GetSettingsDirectory()); } }

        /// <summary>Runs the action on the game thread and waits for it; exceptions are rethrown.</summary>
        public static void Run(Action action)
        {
            Run<object>(() => { action(); return null; });
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception("On the game thread: " + error.Message, error);
            return result;
        }

        /// <summary>Starts the game once, as Game1.Go does, and loads up to the title screen.</summary>
        public static void Start()
        {
            if (started)
                return;
            started = true;
            Run(() =>
            {
                Helpers.WriteLog("Starting game.", true);
                Globals.Initialize();
                Globals.optionsData = StorageManager.LoadOptions();
                var screenManager = new ScreenManager(Args);
                screenManager.AddScreen(new LoadScreen());
            });
            Xdo("mousemove 512 700");
            FramesUntil(() => Globals.screenManager.GetTopscreenName() == "TitleScreen", 400);
            Frames(15);
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
                Run(() => Globals.screenManager.Update(FRAME));
        }

        public static void FramesUntil(Func<bool> condition, int maxFrames)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (Run(condition))
                    return;
                Frames(1);
            }
            Assert.True(Run(condition), "condition not reached in " + maxFrames + " frames");
        }

        public static string TopScreen { get { return Run(() => Globals.screenManager.GetTopscreenName()); } }

        /// <summary>The screen stack (game thread).</summary>
        public static List<Screen> Screens() { return Field<List<Screen>>(Globals.screenManager, "screens"); }

        /// <summary>The top screen has this name and is done with its transition, so input reaches it (game thread).</summary>
        public static bool TopIs(string screen)
        {
            return Globals.screenManager.GetTopscreenName() == screen && Screens().Last().Transition >= 1;
        }

        /// <summary>A field of any access, declared on the object's type or a base type.</summary>
        public static T Field<T>(object owner, string name)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>Back to a fresh title screen, as the pause screen's restart does.</summary>
        public static void ToTitle()
        {
            Start();
            if (!Run(() => Field<bool>(Globals.screenManager, "focused")))
                Refocus();
            Run(() =>
            {
                Globals.screenManager.KillAllScreens();
                Globals.screenManager.AddScreen(new TitleScreen());
            });
            Frames(15);
        }

        /// <summary>
        /// Gives the X focus back to the shared game. Without a window manager it does not always
        /// come back by itself once a child game's window has taken it and gone.
        /// </summary>
        public static void Refocus()
        {
            Xdo("mousemove 512 700");
            foreach (var id in Xdo("search --name \"^" + Run(() => Localization.Get("gametitle")) + "$\"").Split('\n'))
                if (id.Trim().Length > 0)
                    Xdo("windowfocus " + id.Trim());
            FramesUntil(() => Field<bool>(Globals.screenManager, "focused"), 30);
        }

        /// <summary>Runs xdotool and gives what it printed.</summary>
        public static string Xdo(string arguments)
        {
            var info = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                var text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
        }

        /// <summary>Moves the pointer there and clicks the left button, a few frames each.</summary>
        public static void Click(int x, int y)
        {
            Xdo(string.Format("mousemove {0} {1}", x, y));
            Frames(3);
            Xdo("mousedown 1");
            Frames(2);
            Xdo("mouseup 1");
            Frames(3);
        }

        /// <summary>Presses and releases a key (an X keysym name such as Escape or F11).</summary>
        public static void Key(string keysym)
        {
            Xdo("keydown " + keysym);
            Frames(2);
            Xdo("keyup " + keysym);
            Frames(3);
        }

        public static string Log()
        {
            var path = Path.Combine(SettingsDirectory, "log.txt");
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
