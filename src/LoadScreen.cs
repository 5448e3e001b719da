/*
 * Start-up screen that loads the game's assets in six stages and shows a row of grey squares that
 * turn green as each stage completes. Each stage is a loadEvent whose handler runs synchronously,
 * and every stage takes three steps: UpdateInput runs it and marks it started, the next Draw2D
 * marks it finished, and the following UpdateInput colours its square and advances loadIndex. This
 * hand-off makes a frame get drawn between stages, so the progress is shown. When every stage is
 * done, the screen exits, turns the cursor on, sets up 3D drawing and the window title, and pushes
 * the title screen.
 */
using System;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    class LoadScreen : Screen
    {
        #region Load event

        /// <summary>
        /// To keep track of the loading.
        /// </summary>
        private class loadEvent
        {
            /// <summary>
            /// Handlers attached here run in subscription order when DoLoad is called; with none
            /// attached, DoLoad does nothing.
            /// </summary>
            public event EventHandler<EventArgs> loadFunction;
            public bool StartedLoad = false;
            public bool FinishedLoad = false;

            public void DoLoad()
            {
                if (loadFunction != null)
                    loadFunction(null, null);
            }
        }

        #endregion
        #region Variables

        /// <summary>
        /// Must match the number of stages wired up in the constructor, and it also sets how many
        /// squares are in the row.
        /// </summary>
        private const int TOTALEVENTS = 6; //Sum for eventsprites
        private const int PIPSIZE = 15; //Size of each loading square
        private const int PIPGAP = 4; //Gap between each loading square

        private loadEvent[] loadEvents;
        private int loadIndex;
        
        private Texture blankTexture;
        private Sprite[] backSprite;
        private Sprite frontSprite;

        #endregion
        #region Initialization

        public LoadScreen()
        {
            // Asset loading looks in "base"; Game1 adds a -mod folder after it.
            Globals.contentFolders = new[] { "base" };

            Helpers.GetScreenCenter();
            
            blankTexture = new Texture(Helpers.ContentPath(new[] { "base", "textures" }, "blank.png"));

            var width = Globals.screenManager.App.Size.X;
            var height = Globals.screenManager.App.Size.Y;
            backSprite = new Sprite[TOTALEVENTS];
            // The total width counts PIPSIZE plus PIPGAP per pip.
            var totalWidth = TOTALEVENTS * PIPGAP + TOTALEVENTS * PIPSIZE;
            for (var i = 0; i < backSprite.Length; i++)
            {
                backSprite[i] = new Sprite(blankTexture);
                // Centres the row. With six squares totalWidth is 6 * 4 + 6 * 15 = 114, so on a
                // 1024 pixel wide window the first square's x is 512 - 57 = 455, and each
                // following square is 19 pixels further right.
                backSprite[i].Position = new Vector2f(width / 2f - totalWidth / 2f + i * (PIPSIZE + PIPGAP), height / 2f - PIPSIZE / 2f);
                backSprite[i].Color = new Color(64, 64, 64);

            }

            frontSprite = new Sprite(blankTexture);

            //Initialize all loading events
            loadEvents = new loadEvent[TOTALEVENTS];
            for (var i = 0; i < loadEvents.Length; i++)
            {
                loadEvents[i] = new loadEvent();
            }
            // Stages run in index order, so the language and the fonts are loaded before the
            // textures, the audio and the remaining managers.
            loadEvents[0].loadFunction += OnLoadLanguage;
            loadEvents[1].loadFunction += OnLoadFonts;
            loadEvents[2].loadFunction += OnLoadTextures;
            loadEvents[3].loadFunction += OnLoadSound;
            loadEvents[4].loadFunction += OnLoadMusic;
            loadEvents[5].loadFunction += OnLoadOthers;
        }

        #endregion
        #region Loading events

        /// <summary>
        /// Loading Language file
        /// </summary>
        private void OnLoadLanguage(object sender, EventArgs e)
        {
            Globals.language = Localization.GetUserLanguage();
            Localization.LoadLanguage(Globals.contentFolders, Globals.language);
        }

        /// <summary>
        /// Load the fonts from file into the TextManager
        /// </summary>
        private void OnLoadFonts(object sender, EventArgs e)
        {
            TextManager.LoadFonts(Globals.contentFolders);
        }

        /// <summary>
        /// Load the sound samples from file into the AudioManager
        /// </summary>
        private void OnLoadSound(object sender, EventArgs e)
        {
            AudioManager.LoadAssets(Globals.contentFolders);
        }

        /// <summary>
        /// --Load the textures form file into the DrawManager--
        /// </summary>
        private void OnLoadTextures(object sender, EventArgs e)
        {
            DrawManager.LoadAssets(Globals.contentFolders);
        }

        /// <summary>
        /// Load the music samples from file into the MusicManager
        /// </summary>
        private void OnLoadMusic(object sender, EventArgs e)
        {
            MusicManager.LoadAssets(Globals.contentFolders);
        }

        /// <summary>
        /// Load the rest, for instance ParticleManager
        /// </summary>
        private void OnLoadOthers(object sender, EventArgs e)
        {
            ParticleManager.Initialize();
            CursorManager.Initialize();
            DrawManager.batchManagerText.Initialize();
        }

        #endregion
        #region Update

        public override void UpdateInput(int elapsedTime)
        {
            //Fading in
            if (Transition < 1)
                return;

            // Once loadIndex is past the last stage, all loading is done and the screen hands over
            // to the title screen. The return stops the array from being indexed with an
            // out-of-range loadIndex.
            if (loadIndex > (loadEvents.Length - 1))
            {
                ExitScreen();
                CursorManager.SetDrawMouseCursor(true);
                DrawManager.Initialize3D();
                Screenmanager.App.SetTitle(Localization.Get("gametitle"));
                Helpers.AddLogSysInfo();

                Helpers.WriteLog("Loadscreen done. Starting game...");                
                
                Screenmanager.AddScreen(new TitleScreen());
                return;
            }
            // Each stage runs exactly once. StartedLoad blocks a second call on later frames while
            // FinishedLoad is still waiting for Draw2D.
            if (!loadEvents[loadIndex].StartedLoad)
            {
                loadEvents[loadIndex].DoLoad();
                loadEvents[loadIndex].StartedLoad = true;
            }
            
            else if (loadEvents[loadIndex].StartedLoad && loadEvents[loadIndex].FinishedLoad)
            {
                backSprite[loadIndex].Color = new Color(0, 255, 0);
                loadIndex++;
            }
        }

        #endregion
        #region Draw

        public override void Draw2D(int elapsedTime)
        {
            // Finishing is marked here, not right after DoLoad, so a frame is drawn for the
            // started stage before UpdateInput advances.
            if (loadIndex <= (loadEvents.Length - 1))
            {
                if (loadEvents[loadIndex].StartedLoad)
                    loadEvents[loadIndex].FinishedLoad = true;
            }

            //Draw loading sprites
            for (var i = 0; i < backSprite.Length; i++)
                DrawManager.Draw(backSprite[i]);
        }

        #endregion
    }
}
