/*
 * Owns the SFML window and a stack of screens, with the last screen in the list on top. Each
 * frame, Update dispatches window events, updates input, gives input only to the top screen and
 * updates every screen. It then opens debug screens on hotkeys, drops screens that have become
 * Deactivated and calls Draw. Draw renders 3D for every live screen from bottom to top, then 2D
 * inside pushed SFML GL states. ChangeAppWindow builds the window from the settings file and the
 * command line, and later rebuilds it with the current options. The constructor registers the
 * manager in Globals.screenManager, which LoadScreen reads for the window size.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    public class ScreenManager
    {
        #region Variables

        private RenderWindow app; //The SFML window    
        public RenderWindow App { get { return (app); } }
        /// <summary>
        /// Index 0 is the bottom screen; index Count - 1 is the top screen, which receives input
        /// and is drawn last.
        /// </summary>
        private List<Screen> screens = new List<Screen>(); //List of different screens that needs to be updated & drawn
        /// <summary>
        /// Cleared when focus is lost, so Update stops passing input to the top screen while the
        /// window is in the background.
        /// </summary>
        private bool focused = true;

        #endregion

        #region Init

        /// <summary>
        /// 
        /// </summary>
        /// <param name="args"></param>
        public ScreenManager(string[] args)
        {
            Helpers.WriteLog("Creating new ScreenManager.");
            ChangeAppWindow(true, args);
            Helpers.random = new Random();

            Globals.screenManager = this;
        }

        public void OnClosed(object sender, EventArgs e)
        {
            app.Close();
        }

        /// <summary>
        /// Compares by reference with the last screen and returns false for an empty stack.
        /// </summary>
        public bool IsTopScreen(Screen screen)
        {
            if (screens == null)
                return false;

            if (screens.Count <= 0)
                return false;

            if (screens[screens.Count - 1] == screen)
                return true;
            return false;
        }

        public void OnLostFocus(object sender, EventArgs e)
        {
            // A modifier of 0 silences audio while the window is unfocused; OnGainFocus sets it
            // back to 1.
            AudioManager.SetSystemVolumeModifier(0);
            focused = false;
            if (screens == null)
                return;

            if (screens.Count <= 0)
                return;

            for (int i = 0; i < screens.Count; i++)
            {
                screens[i].LostFocus();
            }
        }

        private void OnGainFocus(object sender, EventArgs e)
        {
            AudioManager.SetSystemVolumeModifier(1);
            focused = true;
            if (screens == null)
                return;

            if (screens.Count <= 0)
                return;

            for (int i = 0; i < screens.Count; i++)
            {
                // On regaining focus the screens reposition their menu items, as after a window
                // change, instead of getting a call that matches LostFocus.
                screens[i].PositionMenuItems();
            }
        }

        public void ChangeAppWindow(bool firstInitialization, string[] args)
        {
            // A rebuild closes the old window and reuses the options already in Globals. Only the
            // first call reads the settings file and the command line.
            if (!firstInitialization)
            {
                app.Close();
            }
            else
            {
                Helpers.WriteLog("ScreenManager: first initialization.");
                var desktopMode = VideoMode.DesktopMode;

                if(!OptionsManager.SettingsFileExists())
                {
                    Helpers.WriteLog("ScreenManager: no settings file found. Fresh install.");
                    // On a fresh install, if the desktop mode is valid, the desktop resolution in
                    // fullscreen becomes the default; these options are written out and then read
                    // straight back.
                    if (desktopMode.IsValid())
                    {
                        Globals.optionsData.videoWidth = (int)desktopMode.Width;
                        Globals.optionsData.videoHeight = (int) desktopMode.Height;
                        Globals.optionsData.fullscreen = true;
                    }
                    // The fresh install's options become the settings file read below.
                    OptionsManager.WriteConfigFile();
                }

                // The checks below are made on the options read from the file; the command line
                // still comes last and wins.
                Globals.optionsData = OptionsManager.ReadConfigFile();

                //Default settings
                var testMode = new VideoMode((uint)Globals.optionsData.videoWidth, (uint)Globals.optionsData.videoHeight, 32);
                // A resolution that the video mode rejects falls back to 1024x768 before the
                // desktop size check runs.
                if (!testMode.IsValid())
                {
                    Helpers.WriteLog("ScreenManager: invalid resolution. Defaulting to 1024x768.");
                    Globals.optionsData.videoWidth = 1024;
                    Globals.optionsData.videoHeight = 768;
                }

                // A windowed size larger than the desktop shrinks to 1024x768 if that fits, and
                // otherwise switches to fullscreen. For example, 2560x1440 windowed on a 1920x1080
                // desktop becomes 1024x768, and 1024x768 windowed on an 800x600 desktop becomes
                // fullscreen. Fullscreen sizes are left as they are.
                if (Globals.optionsData.videoWidth > desktopMode.Width || Globals.optionsData.videoHeight > desktopMode.Height)
                {
                    if (!Globals.optionsData.fullscreen)
                    {
                        //Why would they go for a windowed mode, if it's too large?
                        if (desktopMode.Width >= 1024 && desktopMode.Height >= 768)
                        {
                            Globals.optionsData.videoWidth = 1024;
                            Globals.optionsData.videoHeight = 768;
                        }
                        else
                        {
                            Globals.optionsData.fullscreen = true;
                        }
                    }
                }

                //Commandline options
                int commandlineValue;
                // Command-line values are applied after all the checks above, so they override the
                // file and are not checked here; -fullscreen and -sound treat any value above 0 as
                // on.
                if (Helpers.ParseCommandline(args, "-width", out commandlineValue))
                {
                    Globals.optionsData.videoWidth = commandlineValue;
                }

                if (Helpers.ParseCommandline(args, "-height", out commandlineValue))
                {
                    Globals.optionsData.videoHeight = commandlineValue;
                }

                if (Helpers.ParseCommandline(args, "-fullscreen", out commandlineValue))
                {
                    Globals.optionsData.fullscreen = commandlineValue > 0;
                }

                if (Helpers.ParseCommandline(args, "-framerate", out commandlineValue))
                {
                    Globals.optionsData.framelimit = commandlineValue;
                }

                if (Helpers.ParseCommandline(args, "-sound", out commandlineValue))
                {
                    Globals.optionsData.soundEnabled = commandlineValue > 0;
                }

                if (Helpers.ParseCommandline(args, "-x", out commandlineValue))
                {
                    Globals.optionsData.screenPosX = commandlineValue;
                }

                if (Helpers.ParseCommandline(args, "-y", out commandlineValue))
                {
                    Globals.optionsData.screenPosY = commandlineValue;
                }        
            }

            var style = Globals.optionsData.fullscreen ? Styles.Fullscreen : Styles.Default;

            var mode = new VideoMode((uint)Globals.optionsData.videoWidth, (uint)Globals.optionsData.videoHeight, 32);
            app = new RenderWindow(mode, "Teltavel Engine", style);
            InputManager.Initialize(app);

            Helpers.WriteLog("ScreenManager: setting up events.");

            app.SetMouseCursorVisible(false);
            app.Closed += OnClosed;
            app.LostFocus += OnLostFocus;
            app.GainedFocus += OnGainFocus;

            // VSync false is best for performance; true
            // is better for animations
            app.SetVerticalSyncEnabled(Globals.optionsData.vSync);
            // The window starts at 0,0, and each axis moves only when its stored position is not
            // -1, so passing only -x keeps y at 0.
            app.Position = new Vector2i(0, 0);
            if (Globals.optionsData.framelimit > 0)
                app.SetFramerateLimit((uint)Globals.optionsData.framelimit);

            if (Globals.optionsData.screenPosX != -1)
            {
                app.Position = new Vector2i(Globals.optionsData.screenPosX, app.Position.Y);
            }
            if (Globals.optionsData.screenPosY != -1)
            {
                app.Position = new Vector2i(app.Position.X, Globals.optionsData.screenPosY);
            }

            // A failure to load or set the icon is logged and ignored, so the window still opens;
            // the pixels are passed as a 16x16 icon.
            try
            {
                Helpers.WriteLog("ScreenManager: setting icon.");
                var image = new SFML.Graphics.Image(Helpers.ContentPath(new[] { "base", "textures" }, "icon.png"));

                app.SetIcon(16, 16, image.Pixels); //custom resolution
            }
            catch
            {
                Helpers.WriteLog("ScreenManager: error in setting icon.");
            }

            if (!firstInitialization)
            {
                Helpers.WriteLog("ScreenManager: reloading textures.");
                app.SetTitle(Localization.Get("gametitle"));
            }

            //Reposition all menuItem
            for (int i = 0; i < screens.Count; i++)
            {
                // Screens lay out their items again for the new window; on the first call the list
                // is still empty.
                screens[i].PositionMenuItems();
            }
        }

        #endregion
        #region Add/Remove

        /// <summary>
        /// Add a new screen to the list
        /// </summary>
        /// <param name="screen">The screen to add.</param>
        public void AddScreen(Screen screen)
        {
            // The screen gets its manager and runs Initialize before it is appended, so it becomes
            // the new top screen with its setup done.
            Helpers.WriteLog(string.Format("AddScreen: {0}", screen.ToString()));
            screen.SetScreenManager(this);
            screen.Initialize();

            screens.Add(screen);
        }

        /// <summary>
        /// Remove an existing screen from the list.
        /// </summary>
        /// <param name="screen">The screen to remove.</param>
        public void RemoveScreen(Screen screen)
        {
            // Removes the screen at once without calling Exited, unlike the removal in Update.
            screens.Remove(screen);
        }

        /// <summary>
        /// Removes a screen by type. If several screens of the
        /// same type exists, remove all of them.
        /// </summary>
        /// <param name="screenType">The type to remove.</param>
        public void RemoveScreen(Type screenType)
        {
            // Matches the exact runtime type only, so subclasses are not affected. It does not
            // change the list itself; Update removes screens once their State is Deactivated.
            for (var i = 0; i < screens.Count; i++)
            {
                if (screens[i].GetType() == screenType)
                {
                    screens[i].KillScreen();
                }
            }
        }

        /// <summary>
        /// Close down all screens
        /// </summary>
        public void KillAllScreens()
        {
            for (var i = 0; i < screens.Count; i++)
            {
                if (screens[i] == null)
                    continue;

                screens[i].KillScreen();
            }
        }

        /// <summary>
        /// Close down <count> amount of screens
        /// </summary>
        public void ExitScreenViaCount(int count)
        {
            count = Math.Min(count, screens.Count);
            // Walks down from the top and exits the top count screens. With 5 screens and a count
            // of 2 it visits indices 4 and 3; count is capped at the stack size, and a count of 0
            // or less exits nothing.
            for (var i = screens.Count - 1; i > (screens.Count - 1) - (count); i--)
            {
                if (screens[i] == null)
                    continue;

                screens[i].ExitScreen();
            }
        }

        public string GetTopscreenName()
        {
            try
            {
                // Returns the type name of the top screen, or the string NULL when there is none.
                // Update compares this name to decide whether a debug screen is already on top.
                if (screens != null && screens.Count > 0)
                    return (screens[screens.Count - 1].GetType().Name);
            }
            catch { }
            return ("NULL");
        }

        public bool GetScreenInStack(string name)
        {
            try
            {
                if (screens != null && screens.Count > 0)
                    for (var i = 0; i < screens.Count; i++)
                    {
                        if (screens[i].GetType().Name == name)
                            return (true);
                    }
            }
            catch { }
            return (false);
        }

        #endregion
        #region Update

        /// <summary>
        /// Call each screens Update method
        /// </summary>
        /// <param name="elapsedTime"></param>
        public void Update(int elapsedTime)
        {
            App.DispatchEvents();
            InputManager.Update(elapsedTime, this);
            // elapsedTime is in milliseconds while worldTimer counts seconds, so a 16 ms frame
            // adds 0.016.
            Globals.worldTimer += (float)elapsedTime * 0.001f;

            // Expects at least one screen on the stack. Only the top screen takes input, and only
            // once its transition has fully finished and the window has focus.
            if (screens[screens.Count - 1] != null && screens[screens.Count - 1].Transition >= 1 && focused)
            {
                screens[screens.Count - 1].UpdateInput(elapsedTime);
            }

            //Counting like this because items might be added during loop (draw/update functions)
            for (var i = 0; i < screens.Count; i++)
            {
                if (screens[i] == null)
                    continue;

                screens[i].Update(elapsedTime);
            }

            // A debug screen is not added again while one of the same type is already on top.
            if (InputManager.PressKey(Keyboard.Key.F11) && GetTopscreenName() != "DebugMenu")
            {
                AddScreen(new DebugMenu());
            }
            //Backquote to open console
            if (InputManager.PressKey(Keyboard.Key.Tilde) && GetTopscreenName() != "DebugConsole")
            {
                AddScreen(new DebugConsole());
            }

            // Iterating backwards keeps RemoveAt from skipping the screen after a removed one;
            // each removed screen gets Exited first.
            for (var i = screens.Count - 1; i >= 0; i--)
            {
                if (screens[i] != null)
                {
                    if (screens[i].State == ScreenState.Deactivated)
                    {
                        screens[i].Exited();
                        screens.RemoveAt(i);
                    }
                }
            }

            InputManager.UpdateDone();

            Draw(elapsedTime);
        }

        /// <summary>
        /// Call all screens Draw method
        /// </summary>
        /// <param name="elapsedTime"></param>
        public void Draw(int elapsedTime)
        {
			App.Clear (new Color (128,64,0));
            // Errors from starting 3D drawing are swallowed, so the 2D pass still runs.
            try
            {
                DrawManager.Start3D();
            }
            catch { }

            for (var i = 0; i < screens.Count; i++)
            {
                if (screens[i].State != ScreenState.Deactivated)
                    screens[i].Draw3D(elapsedTime);
            }

            // SFML's GL state is pushed around the 2D pass so that its drawing is kept apart from
            // the raw 3D GL state. The cursor is drawn inside this pass after every screen, so it
            // stays on top.
            app.PushGLStates();

            for (var i = 0; i < screens.Count; i++)
            {
                if (screens[i].State != ScreenState.Deactivated)
                    screens[i].Draw2D(elapsedTime);
            }

            CursorManager.Draw(elapsedTime);

            app.PopGLStates();

            app.Display();
        }

        #endregion
    }
}
