/*
 * Tests the game's menus by driving them as a player would. Mouse clicks land at each button's
 * current position, and key presses and wheel steps go to the shared game through the GameHost
 * helpers. Assertions then read public globals and, through Field, private screen state. The
 * helpers build on one another: Title resets to the title screen, NewRun starts a run from it, and
 * ToBar and ToBountyStation go on from there by placing the ship or player. Dispose resets to the
 * title after each test, so no test depends on another. The EXIT and pause-Q tests instead start a
 * separate game process and follow its log output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using bounty1;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;
using Tao.OpenGl;
using Xunit;
using static bounty1.Tests.GameHost;

namespace bounty1.Tests
{
    /// <summary>
    /// The menus as a user drives them: real clicks at each button's own position and real keys,
    /// on the screens the ScreenManager stacks. Private screen state is read by reflection.
    /// </summary>
    public class MenuTests : IDisposable
    {
        /// <summary>
        /// The title's first button label, used both to press it and to check the title's button
        /// order.
        /// </summary>
        const string GODSPEED = "GODSPEED SPACE BOUNTY HUNTER";

        /// <summary>Every test leaves the game on a fresh title screen, as it starts.</summary>
        public void Dispose() { ToTitle(); }

        // ---- helpers ----

        static Screen Top { get { return Run(() => Screens().Last()); } }

        /// <summary>
        /// Takes the first button in the owner's collection field whose name matches. First throws
        /// when none does, so a changed label fails at the lookup. The field parameter lets lists
        /// other than "buttons" be searched, such as "shipButtons".
        /// </summary>
        static MenuButton Button(object owner, string name, string field = "buttons")
        { return Run(() => ((IEnumerable<MenuButton>)Field<object>(owner, field)).First(b => b.name == name)); }

        /// <summary>
        /// For screens or entities that keep one button in its own field, such as "exitbutton" or
        /// "enterButton", instead of in a collection.
        /// </summary>
        static MenuButton One(object owner, string field) { return Run(() => (MenuButton)Field<object>(owner, field)); }

        static void Press(MenuButton b)
        {
            // The position is read at the moment of pressing, so a button that was scrolled or
            // dragged is hit where it is now.
            var p = Run(() => new[] { b.PositionX, b.PositionY });
            Click(p[0], p[1]);
        }

        /// <summary>
        /// Always searches the top screen, so callers wait with UntilTop before pressing by name.
        /// </summary>
        static void Press(string name) { Press(Button(Top, name)); }

        /// <summary>Frames until the named screen is on top and fully in.</summary>
        static void UntilTop(string name)
        {
            // Asks FramesUntil to advance frames, with 200 as the frame budget, until TopIs
            // reports the named screen.
            FramesUntil(() => TopIs(name), 200);
        }

        static void KeyTo(string key, string screen)
        {
            // The key is sent first, then frames run until the expected screen arrives.
            Key(key);
            UntilTop(screen);
        }

        static void Title()
        {
            // ToTitle alone may leave the title still coming in, so the wait follows before any
            // button is pressed.
            ToTitle();
            UntilTop("TitleScreen");
        }

        static void NewRun()
        {
            Title();
            Press(GODSPEED);
            UntilTop("Universescape");
            // A few extra frames after the universe appears, before tests move the ship or read
            // run state.
            Frames(5);
        }

        /// <summary>
        /// Counts every time the screen manager has set up its events in the whole log, so only the
        /// change across an action means anything. The options test compares counts taken before
        /// and after a press to count new windows.
        /// </summary>
        static int Windows() { return Run(() => Globals.debugMessages.Count(m => m == "ScreenManager: setting up events.")); }

        /// <summary>Lands at the bar from space: the ship is put on the station, LAND is clicked.</summary>
        static void ToBar()
        {
            NewRun();
            Run(() =>
            {
                // The first GasStation is the bar. Zero velocity keeps the ship from drifting off
                // the station before LAND is pressed.
                var bar = Globals.universescape.GetEntityList.OfType<GasStation>().First();
                Globals.ship.SetPositionAbsolute(bar.GetPosition);
                Globals.ship.SetVelocity(new Vector2f(0, 0));
                // 12 * 60 = 720 is a time the tests treat as outside happy hour, so the bar's
                // buttons show their normal labels and prices.
                Globals.time = 12 * 60;
            });
            // Gives the game a few frames to react to the new position before the LAND button is
            // looked up.
            Frames(3);
            Press("LAND");
            UntilTop("SpaceStation");
        }

        /// <summary>Lands on the planet with the bounty station, lands the ship, walks in.</summary>
        static void ToBountyStation(Action beforeEntering = null)
        {
            NewRun();
            // The first Planet is the one whose entities include the bounty station that is looked
            // up below.
            var planet = Run(() => Globals.universescape.GetEntityList.OfType<Planet>().First());
            Run(() =>
            {
                Globals.ship.SetPositionAbsolute(planet.GetPosition);
                Globals.ship.SetVelocity(new Vector2f(0, 0));
            });
            Frames(3);
            Press("LAND");
            UntilTop("Planetscape");
            // On the planet, LAND is in the "shipButtons" list rather than "buttons".
            Press(Button(Top, "LAND", "shipButtons"));
            // The station is matched by its type name as a string.
            var station = Run(() => planet.GetEntities.First(e => e.GetType().Name == "BountyStation"));
            // The player must not be bound before walking in.
            Run(() => Assert.Null(Globals.player.BindMaster));
            if (beforeEntering != null)
                Run(beforeEntering);
            // The player is placed on the station and frames run before enterButton is clicked.
            Run(() => Globals.player.SetPositionAbsolute(station.GetPosition));
            Frames(3);
            Press(One(station, "enterButton"));
            UntilTop("BountyScreen");
        }

        // ---- jobs ----

        [Fact]
        public void TitleShowsItsFourButtonsAndGodspeedStartsANewRun()
        {
            Title();
            // The title's buttons must be exactly these four, in this order.
            Assert.Equal(new[] { GODSPEED, "NOTES", "OPTIONS", "EXIT" },
                Run(() => ((List<MenuButton>)Field<object>(Screens().Last(), "buttons")).Select(b => b.name).ToArray()));
            Press(GODSPEED);
            UntilTop("Universescape");
            Frames(20);
            // After 20 frames the title screen must be gone from the stack, not just covered.
            Assert.False(Run(() => Globals.screenManager.GetScreenInStack("TitleScreen")));
            // A new run starts with 200 cash. The bar and bounty tests count their prices down
            // from this figure.
            Assert.Equal(200, Run(() => Globals.player.cash));
        }

        [Fact]
        public void NotesOpensFromTheTitleAndDoneClosesIt()
        {
            Title();
            Press("NOTES");
            UntilTop("NotesScreen");
            Press(One(Top, "exitbutton"));
            UntilTop("TitleScreen");
            // DONE must remove the notes screen from the stack, not leave it under the title.
            Assert.False(Run(() => Globals.screenManager.GetScreenInStack("NotesScreen")));
        }

        [Fact]
        public void OptionsScrollsRecreatesTheWindowOncePerClickAndCloses()
        {
            Title();
            Press("OPTIONS");
            UntilTop("OptionsScreen");
            var options = Top;
            // DONE's Y position serves as a gauge of how far the options list has scrolled.
            Func<int> doneY = () => Button(options, "DONE").PositionY;
            int y0 = doneY();
            // Button 5 is the X11 wheel-down click. Together with Down and s, three scroll inputs
            // are sent.
            Xdo("click 5"); Frames(2);
            Key("Down");
            Key("s");
            // The three downward inputs together move DONE up 90 pixels.
            Assert.Equal(y0 - 90, doneY());
            // Wheel up (button 4), Up and w must bring DONE back exactly to where it started.
            Xdo("click 4"); Frames(2);
            Key("Up");
            Key("w");
            Assert.Equal(y0, doneY());

            try
            {
                // A resolution button: one new window (a held button is not a second click), of
                // that mode's size, still titled with the game title.
                var first = Run(() => VideoMode.FullscreenModes[0]);
                int windows = Windows();
                // The resolution button with parameter1 0 whose label contains "x" is the one for
                // FullscreenModes[0].
                Press(Run(() => ((List<MenuButton>)Field<object>(options, "buttons")).First(b => b.parameter1 == 0 && b.name.Contains("x"))));
                Frames(5);
                // Only one new window may appear for the press, even though five frames pass with
                // the button held.
                Assert.Equal(windows + 1, Windows());
                // The chosen mode's width is stored in the options and applied to the window.
                Assert.Equal((int)first.Width, Run(() => Globals.optionsData.videoWidth));
                Assert.Equal(first.Width, Run(() => Globals.screenManager.App.Size.X));
                Assert.Equal("OptionsScreen", TopScreen);
                // Exactly one window title must equal the localized game title. The ^ and $
                // anchors stop a longer title from matching.
                Assert.NotEmpty(Xdo("search --name \"^" + Run(() => Localization.Get("gametitle")) + "$\"").Trim());
                // No window may remain under the other name searched for here.
                Assert.Empty(Xdo("search --name \"Teltavel Engine\"").Trim());

                // TOGGLE FULLSCREEN flips the setting once per click, each time in a new window.
                bool full = Run(() => Globals.optionsData.fullscreen);
                windows = Windows();
                Press("TOGGLE FULLSCREEN");
                Frames(5);
                // Each click flips the stored setting once, and the second click restores it.
                Assert.Equal(!full, Run(() => Globals.optionsData.fullscreen));
                Assert.Equal(windows + 1, Windows());
                Press("TOGGLE FULLSCREEN");
                Frames(5);
                Assert.Equal(full, Run(() => Globals.optionsData.fullscreen));
            }
            finally
            {
                Run(() =>
                {
                    // The finally block restores a 1024x768 windowed setup even if an assertion
                    // failed, so later tests and the width check below run in the standard window.
                    Globals.optionsData.fullscreen = false;
                    Globals.optionsData.videoWidth = 1024;
                    Globals.optionsData.videoHeight = 768;
                    Globals.screenManager.ChangeAppWindow(false, null);
                    // The 3D setup is run again after the window is recreated.
                    DrawManager.Initialize3D();
                });
                // The pointer is moved to a fixed spot inside the restored window.
                Xdo("mousemove 512 700");
                Frames(5);
            }
            // Confirms the restore actually took effect.
            Assert.Equal(1024u, Run(() => Globals.screenManager.App.Size.X));

            // DONE closes; so does Escape; the game goes on in the new window.
            Press("DONE");
            UntilTop("TitleScreen");
            Press("OPTIONS");
            UntilTop("OptionsScreen");
            KeyTo("Escape", "TitleScreen");
            // Reaching the notes screen shows the menus still work in the recreated window.
            Press("NOTES");
            UntilTop("NotesScreen");
        }

        [Fact]
        public void PauseOpensOnEscapeClosesOnOkOrEscapeAndRRestartsToTheTitle()
        {
            NewRun();
            KeyTo("Escape", "PauseScreen");
            // The pause screen keeps its buttons in an array rather than a List, and its first
            // button is OK.
            Press(((MenuButton[])Run(() => Field<object>(Screens().Last(), "buttons")))[0]);
            UntilTop("Universescape");
            KeyTo("Escape", "PauseScreen");
            KeyTo("Escape", "Universescape");
            // A second Escape must close the pause screen, not stack another one.
            Assert.False(Run(() => Globals.screenManager.GetScreenInStack("PauseScreen")));
            KeyTo("Escape", "PauseScreen");
            KeyTo("r", "TitleScreen");
            // R must leave the title screen alone on the stack, with the run's screens all
            // removed.
            Assert.Equal(new[] { "TitleScreen" }, Run(() => Screens().Select(s => s.GetType().Name).ToArray()));
        }

        [Fact]
        public void NewContactPopupDragsWithItsOkButtonAndOkCloses()
        {
            ToBar();
            Press("SPACE BEER ($10)");
            UntilTop("Popup");
            var popup = Top;
            // The first beer recruits one contact, and the popup text names them.
            Assert.Equal(1, Run(() => Globals.buddies.Count));
            Assert.Contains(Run(() => Globals.buddies[0].GetName), Run(() => (string)Field<object>(popup, "displayString")));
            // The popup's OK button serves as the marker of where the box has moved.
            var ok = Run(() => ((MenuButton[])Field<object>(popup, "buttons"))[0]);
            var before = Run(() => new[] { ok.PositionX, ok.PositionY });

            // Drag by the body of the box (above the OK button).
            Xdo(string.Format("mousemove {0} {1}", before[0] + 100, before[1] - 60)); Frames(3);
            Xdo("mousedown 1"); Frames(2);
            Xdo(string.Format("mousemove {0} {1}", before[0] + 40, before[1] - 100)); Frames(2);
            // The pointer goes from (x+100, y-60) to (x-20, y-140), a move of (-120, -80). The
            // step in between gives the drag a frame in motion.
            Xdo(string.Format("mousemove {0} {1}", before[0] - 20, before[1] - 140)); Frames(2);
            Xdo("mouseup 1"); Frames(3);
            // OK moves with the box by the same (-120, -80).
            Assert.Equal(new[] { before[0] - 120, before[1] - 80 }, Run(() => new[] { ok.PositionX, ok.PositionY }));
            // Dragging must not close the popup.
            Assert.Equal("Popup", TopScreen);

            // Pressing OK at its new position is what closes the popup.
            Press(ok);
            UntilTop("SpaceStation");
        }

        [Fact]
        public void BarButtonsDoWhatTheySayForTheirPrice()
        {
            ToBar();
            var bar = Top;
            Func<int> cash = () => Run(() => Globals.player.cash);
            // One point of damage gives the player one injury, so the clinic charges 10 once: 200
            // becomes 190.
            Run(() => Globals.player.TakeDamage(1));
            Press("CLINIC ($10 PER INJURY)");
            Assert.Equal(0, Run(() => Globals.player.GetInjuryCount));
            Assert.Equal(190, cash());
            // With no injuries left, a second press must not charge anything.
            Press("CLINIC ($10 PER INJURY)"); // nothing to heal: no charge
            Assert.Equal(190, cash());

            Press("GAS ($10 / 100 GALLONS)");
            // Gas costs 10 (190 becomes 180) and leaves the fuel at 400.
            Assert.Equal(400, Run(() => Globals.ship.fuelAmount));
            Assert.Equal(180, cash());

            Run(() =>
            {
                // Two acceleration damages and two fuel leaks make four damages.
                Globals.ship.shipDamages.Add(new ShipDmg_Acceleration());
                Globals.ship.shipDamages.Add(new ShipDmg_Acceleration());
                Globals.ship.shipDamages.Add(new ShipDmg_FuelLeak(Globals.ship));
                Globals.ship.shipDamages.Add(new ShipDmg_FuelLeak(Globals.ship));
            });
            // One engine repair removes one damage for 20: 180 becomes 160, and four damages
            // become three.
            Press("ENGINE REPAIR ($20 PER REPAIR)");
            Assert.Equal(160, cash());
            Assert.Equal(3, Run(() => Globals.ship.shipDamages.Count));
            // All fuel leaks go for a single 20 (160 becomes 140). That only one acceleration
            // damage is left shows the engine repair removed an acceleration damage, not a leak.
            Press("REPAIR ALL FUEL LEAKS ($20)");
            Assert.Equal(140, cash());
            Assert.Equal(new[] { ShipDamage.ShipDamageType.acceleration },
                Run(() => Globals.ship.shipDamages.Select(d => d.GetDamageType).ToArray()));

            // The first drink recruits the hunter at the bar (NEW CONTACT).
            Press("SPACE BEER ($10)");
            Assert.Equal(130, cash());
            UntilTop("Popup");
            KeyTo("Return", "SpaceStation");

            // Happy hour: half price, and the labels say so.
            Run(() => Globals.time = 17 * 60 + 30);
            Frames(2);
            Press(Button(bar, "HAPPY HOUR SPACE RAMEN ($5)"));
            Assert.Equal(125, cash());
            // Resetting to 720 restores the normal labels, which the presses below look up by
            // name.
            Run(() => Globals.time = 12 * 60);
            Frames(2);

            // Without the cash nothing is sold.
            Run(() => Globals.player.cash = 9);
            Press("SPACE RAMEN ($10)");
            Press("GAS ($10 / 100 GALLONS)");
            Assert.Equal(9, cash());
            Assert.Equal(400, Run(() => Globals.ship.fuelAmount));

            var station = Run(() => Globals.universescape.GetEntityList.OfType<GasStation>().First().GetPosition);
            Press("DONE");
            UntilTop("Universescape");
            // Leaving the bar keeps the ship at the station's position.
            Assert.Equal(station, Run(() => Globals.ship.GetPosition));
        }

        [Fact]
        public void BountyStationCardClickSignsTheJobAndExitLeaves()
        {
            ToBountyStation();
            var job = Run(() => Globals.bountyjobs[0]);
            // (600, 200) lies inside that card, whose area spans x 90 to 1114 and y 110 to 310.
            Click(600, 200); // the first card, laid out at (90, 110), 1024x200
            // The click must sign exactly this one job and set the job's private active flag.
            Assert.Equal(new[] { job }, Run(() => Globals.player.GetActiveBounties.ToArray()));
            Assert.True(Run(() => (bool)Field<object>(job, "active")));
            Press("EXIT");
            UntilTop("Planetscape");
        }

        [Fact]
        public void ClaimableJobIsPaidWhenTheBountyClaimedPopupCloses()
        {
            // A signed job whose bounty was brought in (Player.cs:213 sets it claimable).
            BountyJob job = null;
            // The lambda assigns job when ToBountyStation runs it, before the bounty screen opens.
            ToBountyStation(() =>
            {
                job = Globals.bountyjobs[0];
                job.SetActive();
                Globals.player.AddBountyjob(job);
                job.SetReadyToBeClaimed(true);
            });
            // Entering with a claimable job shows the BOUNTY CLAIMED popup on top of the bounty
            // screen.
            UntilTop("Popup");
            var popup = Top;
            Assert.Equal("BOUNTY CLAIMED", Run(() => (string)Field<object>(popup, "displayTitle")));
            int bounty = Run(() => job.GetBounty);
            // Cash is still the starting 200 while the popup is open.
            Assert.Equal(200, Run(() => Globals.player.cash)); // paid on OK, not before
            Press(Run(() => ((MenuButton[])Field<object>(popup, "buttons"))[0]));
            UntilTop("BountyScreen");
            // Closing the popup pays the bounty, removes the job from both the player's list and
            // the global job list, and counts one completed bounty.
            Assert.Equal(200 + bounty, Run(() => Globals.player.cash));
            Assert.Empty(Run(() => Globals.player.GetActiveBounties.ToArray()));
            Assert.DoesNotContain(job, Run(() => Globals.bountyjobs.ToArray()));
            Assert.Equal(1, Run(() => Globals.player.BountiesCompleted));
        }

        [Fact]
        public void DebugMenuOpensOnF11AndKeysOneToFourPressItsButtons()
        {
            NewRun();
            // F11 opens the debug menu. Keys 2 to 4 open its viewers, and Escape from each returns
            // to the menu.
            KeyTo("F11", "DebugMenu");
            KeyTo("2", "SoundViewer");
            KeyTo("Escape", "DebugMenu");
            KeyTo("3", "SpriteViewer");
            KeyTo("Escape", "DebugMenu");
            KeyTo("4", "JoystickViewer");
            KeyTo("Escape", "DebugMenu");
            // Key 1 closes the debug menu and goes back to the game.
            KeyTo("1", "Universescape");
            Assert.False(Run(() => Globals.screenManager.GetScreenInStack("DebugMenu")));
        }

        [Fact]
        public void DebugConsoleShowsTheLogScrollsAndCClears()
        {
            NewRun();
            KeyTo("grave", "DebugConsole");
            var console = Top;
            // The console's private text lines, which mirror the log one line per entry.
            Func<List<Text>> lines = () => (List<Text>)Field<object>(console, "messages");
            // A new log line must appear on the console within two frames, as its last line.
            Run(() => Helpers.WriteLog("menus: a line for the console"));
            Frames(2);
            Assert.Equal(Run(() => Globals.debugMessages.Count), Run(() => lines().Count));
            Assert.Equal("menus: a line for the console", Run(() => lines().Last().DisplayedString));
            // For a 768-pixel-high window the bottom line sits at Y 698.
            float bottom = Run(() => Globals.optionsData.videoHeight - 70f);
            Assert.InRange(Run(() => lines().Last().Position.Y), bottom - 1, bottom + 1); // follows the end

            Key("Up");
            float up = Run(() => lines().Last().Position.Y);
            // SFML's Y grows downward, so after Up the last line moves below the bottom edge.
            Assert.True(up > bottom);
            Xdo("click 5");
            // A wheel-down step must move the last line back up within 10 frames.
            FramesUntil(() => lines().Last().Position.Y < up, 10);
            Key("Home");
            // Home puts the first line at about Y 50, and End brings the last line back to the
            // bottom.
            Assert.InRange(Run(() => lines()[0].Position.Y), 49, 51);
            Key("End");
            Assert.InRange(Run(() => lines().Last().Position.Y), bottom - 1, bottom + 1);

            var saved = Run(() => Globals.debugMessages.ToList());
            // C clears the log. The check allows a few lines afterwards rather than demanding an
            // empty console.
            Key("c");
            Assert.DoesNotContain("menus: a line for the console", Run(() => Globals.debugMessages.ToArray()));
            Assert.Equal(Run(() => Globals.debugMessages.Count), Run(() => lines().Count));
            Assert.True(Run(() => lines().Count) < 5);
            // The saved lines go back at the front so older entries still come before any newer
            // ones.
            Run(() => Globals.debugMessages.InsertRange(0, saved)); // other tests read the log lines
            KeyTo("grave", "Universescape");
        }

        [Fact]
        public void SoundViewerListsFiltersAndPlaysTheCues()
        {
            NewRun();
            KeyTo("F11", "DebugMenu");
            KeyTo("2", "SoundViewer");
            var viewer = Top;
            Func<string[]> names = () => Run(() => ((MenuButton[])Field<object>(viewer, "buttons")).Select(b => b.name).ToArray());
            // The viewer must list every cue, ordered by the current culture's string comparison.
            var all = Run(() => AudioManager.soundcues.Select(c => c.CueName).OrderBy(n => n, StringComparer.CurrentCulture).ToArray());
            Assert.Equal(all, names());

            // Typing "punch" keeps only the cues whose names contain it.
            foreach (var c in "punch")
                Key(c.ToString());
            Assert.Equal(all.Where(n => n.Contains("punch")).ToArray(), names());
            // BackSpace empties the filter and brings the whole list back; typing narrows it again.
            for (int i = 0; i < 5; ++i)
                Key("BackSpace");
            Assert.Equal("", Run(() => ((TextBox)Field<object>(viewer, "filterBox")).FinalString));
            Assert.Equal(all, names());
            foreach (var c in "punch")
                Key(c.ToString());
            Assert.Equal(all.Where(n => n.Contains("punch")).ToArray(), names());

            // Down selects and plays the first cue; a click plays the one clicked.
            var voices = (Sound[])typeof(AudioManager).GetField("soundArray", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // All voices are stopped first, so a Playing status afterwards can only come from this
            // key press.
            Run(() => { foreach (var v in voices) v.Stop(); });
            // The voices are checked while Down is still held, one frame after it goes down.
            Xdo("keydown Down"); Frames(1);
            Assert.Equal(0, Run(() => (int)Field<object>(viewer, "selectedIndex")));
            Assert.Contains(SoundStatus.Playing, Run(() => voices.Select(v => v.Status).ToArray()));
            Xdo("keyup Down"); Frames(2);
            var last = Run(() => ((MenuButton[])Field<object>(viewer, "buttons")).Last());
            Press(last);
            // Clicking the last button selects it, so selectedIndex becomes the list length minus
            // 1.
            Assert.Equal(names().Length - 1, Run(() => (int)Field<object>(viewer, "selectedIndex")));

            // A filter that matches nothing: Down has nothing to play.
            foreach (var c in "zzz")
                Key(c.ToString());
            Assert.Empty(names());
            // Down with an empty list must not throw, because the test ends here.
            Key("Down");
        }

        [Fact]
        public void JoystickViewerShowsEightColumns()
        {
            NewRun();
            KeyTo("F11", "DebugMenu");
            KeyTo("4", "JoystickViewer");
            var viewer = Top;
            Frames(2);
            var heads = Run(() => ((Text[])Field<object>(viewer, "texts")).Select(t => t.DisplayedString + "@" + t.Position.X).ToArray());
            // Eight headers, "JOY 0" to "JOY 7", at X = 50 + 150 * i: 50 for column 0 through 1100
            // for column 7.
            Assert.Equal(Enumerable.Range(0, 8).Select(i => "JOY " + i + "@" + (50 + 150 * i)).ToArray(), heads);
            // The test expects every one of the eight columns to show DISCONNECTED.
            Assert.Equal(8, Run(() => ((Text[])Field<object>(viewer, "textsStatus")).Count(t => t.DisplayedString == "DISCONNECTED")));
            // Each column's button text must split into 17 lines.
            Assert.Equal(8, Run(() => ((Text[])Field<object>(viewer, "textButton")).Count(t => t.DisplayedString.Split('\n').Length == 17)));
        }

        // ---- MenuButton rules ----

        [Fact]
        public void MenuButtonHoverBoxFollowsTheAlignment()
        {
            Title();
            // Position (400, 300), 100x40: the box's top left for each alignment.
            var boxes = new Dictionary<TextAlign, int[]>
            {
                { TextAlign.leftTop, new[] { 400, 300 } },
                { TextAlign.centerCenter, new[] { 350, 280 } },
                { TextAlign.rightBottom, new[] { 300, 260 } },
                { TextAlign.leftBottom, new[] { 400, 260 } },
                { TextAlign.rightTop, new[] { 300, 300 } },
            };
            foreach (var box in boxes)
            {
                // These buttons belong to no screen, so UpdateInput is called directly to refresh
                // their hover state.
                var b = Run(() => new MenuButton(400, 300, 100, 40, null) { alignment = box.Key });
                int x = box.Value[0], y = box.Value[1];
                // The probes are one pixel inside two opposite corners and one pixel outside each
                // of the four edges.
                var probes = new[]
                {
                    new { X = x + 1, Y = y + 1, In = true }, new { X = x + 99, Y = y + 39, In = true },
                    new { X = x - 1, Y = y + 1, In = false }, new { X = x + 1, Y = y - 1, In = false },
                    new { X = x + 101, Y = y + 39, In = false }, new { X = x + 99, Y = y + 41, In = false },
                };
                foreach (var p in probes)
                {
                    Xdo(string.Format("mousemove {0} {1}", p.X, p.Y));
                    Frames(2);
                    Assert.True(p.In == Run(() => { b.UpdateInput(0); return b.IsHovering; }),
                        box.Key + " at " + p.X + "," + p.Y);
                }
            }
        }

        [Fact]
        public void InactiveMenuButtonIsNeitherDrawnNorClickableAndNoHandlerIsFine()
        {
            Title();
            // The inactive handler would add 100 to clicks, so a total of exactly 1 shows only the
            // active button fired.
            int clicks = 0;
            var active = Run(() => new MenuButton(200, 300, 100, 40, (s, e) => clicks++));
            var inactive = Run(() => new MenuButton(200, 300, 100, 40, (s, e) => clicks += 100) { active = false });
            var bare = Run(() => new MenuButton(200, 300, 100, 40, null));
            Run(() => { active.SetName("A"); inactive.SetName("B"); bare.SetName("C"); });

            Xdo("mousemove 200 300"); Frames(3);
            Xdo("mousedown 1"); Frames(1);
            // Input is checked while the mouse button is down, and the click itself comes with
            // mouseup.
            Run(() => { active.UpdateInput(0); inactive.UpdateInput(0); bare.UpdateInput(0); });
            Xdo("mouseup 1"); Frames(2);
            Assert.Equal(1, clicks);
            Assert.False(Run(() => inactive.IsHovering));
            // A button with no handler still hovers, and its click throws nothing.
            Assert.True(Run(() => bare.IsHovering));

            // Drawn into a cleared frame: the active box shows its colour, the inactive one nothing.
            var pixels = Run(() =>
            {
                var app = Globals.screenManager.App;
                active.SetPosition(100, 100);
                inactive.SetPosition(300, 100);
                app.Clear(Color.Black);
                // The buttons are drawn between saving and restoring SFML's GL states, and then
                // read back with raw OpenGL.
                app.PushGLStates();
                active.Draw();
                inactive.Draw();
                app.PopGLStates();
                var read = new List<byte[]>();
                // X 55 and 255 at row 85 lie 45 pixels left of and 15 above each button's
                // position, inside where each box is drawn.
                foreach (var x in new[] { 55, 255 })
                {
                    var px = new byte[4];
                    // OpenGL counts rows from the bottom, so window row 85 becomes Size.Y - 1 -
                    // 85.
                    Gl.glReadPixels(x, (int)app.Size.Y - 1 - 85, 1, 1, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, px);
                    read.Add(px);
                }
                return read;
            });
            Color c = Globals.BUTTONCOLOR;
            // Only red, green and blue are compared, and alpha is ignored.
            Assert.Equal(new byte[] { c.R, c.G, c.B }, pixels[0].Take(3).ToArray());
            Assert.Equal(new byte[] { 0, 0, 0 }, pixels[1].Take(3).ToArray());
        }

        // ---- EXIT and pause Q end the program: a child game on the same display ----

        static void Child(Action<Func<string, bool>> drive)
        {
            Start();
            // A unique temporary HOME gives the child its own settings and log, apart from the
            // shared game's.
            var home = Path.Combine(Path.GetTempPath(), "menus-child-" + Guid.NewGuid().ToString("N"));
            // The child runs windowed at 1024x768, which the click coordinates in the callers are
            // based on.
            var info = new ProcessStartInfo("mono", "bounty1.exe -width 1024 -height 768 -fullscreen 0")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, // the build, not a shadow copy
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["HOME"] = home; // its own settings and log
            // Selects OpenAL Soft's null driver, so the child opens no sound device.
            info.EnvironmentVariables["ALSOFT_DRIVERS"] = "null";
            var output = new System.Text.StringBuilder(); // WriteLog echoes every log line here
            // Checks the output every 50 ms, up to 300 times (about 15 seconds). The lock is
            // needed because the output handlers append from other threads.
            Func<string, bool> logged = text =>
            {
                for (var i = 0; i < 300; i++, Thread.Sleep(50))
                    lock (output)
                        if (output.ToString().Contains(text))
                            return true;
                return false;
            };
            var child = Process.Start(info);
            // The handlers are attached before reading begins with BeginOutputReadLine, so no
            // early line is lost.
            child.OutputDataReceived += (o, e) => { lock (output) output.AppendLine(e.Data); };
            child.ErrorDataReceived += (o, e) => { lock (output) output.AppendLine(e.Data); };
            child.BeginOutputReadLine();
            child.BeginErrorReadLine();
            try
            {
                Xdo("mousemove 512 700");
                Assert.True(logged("AddScreen: bounty1.TitleScreen"), "child did not reach the title: " + output);
                Thread.Sleep(1200); // the title's buttons come in after its 600 ms intro
                drive(logged);
                // After its input, the child must end on its own within 10 seconds.
                Assert.True(child.WaitForExit(10000), "child still running");
            }
            finally
            {
                // Whatever happened, the child is ended and awaited before its folder is deleted.
                // A failed delete is ignored.
                if (!child.HasExited)
                    child.Kill();
                child.WaitForExit();
                try { Directory.Delete(home, true); } catch (IOException) { }
                Refocus();
            }
        }

        /// <summary>xdotool steps in real time, for the child that runs on its own clock.</summary>
        static void Real(params string[] steps)
        {
            foreach (var step in steps)
            {
                Xdo(step);
                // Each step is followed by a 200 ms pause, because the child cannot be stepped
                // frame by frame.
                Thread.Sleep(200);
            }
        }

        [Fact]
        public void ExitOnTheTitleEndsTheProgram()
        {
            // (512, 718) is where the title's EXIT button sits in the child's 1024x768 window.
            Child(logged => Real("mousemove 512 718", "mousedown 1", "mouseup 1"));
            // The shared game must still respond after the child has ended.
            Title();
            Press("NOTES"); // the shared game still answers
            UntilTop("NotesScreen");
        }

        [Fact]
        public void QOnThePauseScreenEndsTheProgram()
        {
            Child(logged =>
            {
                // The click at (512, 568) starts a run, confirmed by the Universescape entry in
                // the log.
                Real("mousemove 512 568", "mousedown 1", "mouseup 1");
                Assert.True(logged("AddScreen: bounty1.Universescape"));
                // Waits before Escape and again before q, so each new screen is in when the key
                // arrives.
                Thread.Sleep(800);
                Real("keydown Escape", "keyup Escape");
                Assert.True(logged("AddScreen: bounty1.PauseScreen"));
                Thread.Sleep(600);
                Real("keydown q", "keyup q");
            });
        }
    }
}
