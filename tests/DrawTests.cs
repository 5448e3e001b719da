/*
 * Drives the running game from xUnit through GameHost, whose Run executes a lambda on the game
 * thread, and checks both game state and the pixels actually drawn. Most tests start with NewRun,
 * place the ship with ShipTo, then read a frame with Grab and probe it with Pixel, Count and
 * ToScreen, which maps a world point through the last frame's camera. Grab steps a frame before
 * reading, so every pixel check follows a rendered frame of the current state. Dispose returns to
 * the title after every test, and the mod test reloads the normal content folders before it ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using bounty1;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;
using Tao.OpenGl;
using Xunit;

namespace bounty1.Tests
{
    /// <summary>
    /// DrawManager and the world it draws: the texture step, a new run drawn in space and on a
    /// planet, flying, the camera, landing, the warp gate, ship damage and the sprite viewer, then
    /// the sprite list rules (later folders override, unknown names give null).
    /// </summary>
    public class DrawTests : IDisposable
    {
        /// <summary>
        /// Window size in pixels; Grab reads exactly W by H pixels and Pixel indexes rows of W*3
        /// bytes, so both must match the real window.
        /// </summary>
        const int W = 1024, H = 768;

        /// <summary>Every test ends on a fresh title screen, as the other tests expect.</summary>
        public void Dispose() => GameHost.ToTitle();
        /// <summary>
        /// Window point clicked to land; the landing test shows a click there does nothing far from
        /// a planet or the bar, opens SpaceStation at the bar and Planetscape at a planet.
        /// </summary>
        const int LandX = 512, LandY = 688;

        /// <summary>GODSPEED clicked on a fresh title screen; waits until the opening zoom is done.</summary>
        static void NewRun()
        {
            GameHost.ToTitle();
            GameHost.Xdo("mousemove 512 700");
            WaitFor("TitleScreen");
            // Captured before the click so the assertion below can prove GODSPEED built a new
            // universescape rather than keeping the previous run's.
            var before = GameHost.Run(() => Globals.universescape);
            GameHost.Click(512, 568);
            // Up to 100 frames, longer than WaitFor's default 60, for the new universe to appear
            // and finish its transition.
            WaitFor("Universescape", 100);
            Assert.NotSame(before, GameHost.Run(() => Globals.universescape));
            GameHost.Xdo("mousemove 1000 60");
            // The opening zoom ends with the camera at Z -2048; the wheel test counts its 512-unit
            // steps from that value.
            GameHost.FramesUntil(() => Globals.universescape.GetCamera.Position.Z == -2048, 60);
        }

        /// <summary>The top screen (game thread).</summary>
        static Screen Top() => GameHost.Screens().Last();

        /// <summary>The top screen has this name and has finished its transition in.</summary>
        static void WaitFor(string screen, int frames = 60) =>
            GameHost.FramesUntil(() => GameHost.TopIs(screen), frames);

        /// <summary>
        /// Velocity is zeroed with the position so the ship stays on the point; the three frames
        /// let the game draw it there before any Grab or ToScreen.
        /// </summary>
        static void ShipTo(Vector2f position)
        {
            GameHost.Run(() =>
            {
                Globals.ship.SetPositionAbsolute(position);
                Globals.ship.SetVelocity(new Vector2f(0, 0));
            });
            GameHost.Frames(3);
        }

        /// <summary>
        /// One frame, read back from the window (rows top to bottom, RGB). Mesa's software
        /// renderer keeps the frame in the back buffer after Display; the front one reads black.
        /// </summary>
        static byte[] Grab()
        {
            // A frame is stepped first so the back buffer holds a complete frame of the current
            // state.
            GameHost.Frames(1);
            return GameHost.Run(() =>
            {
                var pixels = new byte[W * H * 3];
                // Pack alignment 1 keeps rows tightly packed at W*3 bytes, which the indexing in
                // Pixel assumes.
                Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);
                Gl.glReadBuffer(Gl.GL_BACK);
                Gl.glReadPixels(0, 0, W, H, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);
                var flipped = new byte[pixels.Length];
                // OpenGL returns the bottom row first; output row y takes GL row H-1-y, so row 0
                // of the result is GL row 767, the window's top.
                for (var y = 0; y < H; y++)
                    Array.Copy(pixels, (H - 1 - y) * W * 3, flipped, y * W * 3, W * 3);
                return flipped;
            });
        }

        /// <summary>
        /// Gives left, top, width, height joined by commas, such as 384,64,16,16.
        /// </summary>
        static string Rect(IntRect r) => r.Left + "," + r.Top + "," + r.Width + "," + r.Height;

        /// <summary>
        /// Alpha is ignored because Grab reads RGB only.
        /// </summary>
        static bool Same(Color a, Color b) => a.R == b.R && a.G == b.G && a.B == b.B;

        /// <summary>
        /// Example: x 10, y 2 gives index (2*1024+10)*3 = 6174.
        /// </summary>
        static Color Pixel(byte[] shot, int x, int y)
        {
            var i = (y * W + x) * 3;
            return new Color(shot[i], shot[i + 1], shot[i + 2]);
        }

        /// <summary>Pixels of exactly this colour in the box (centre, half size), clipped to the window.</summary>
        static int Count(byte[] shot, Color c, int cx = W / 2, int cy = H / 2, int half = 2000) => Count(shot, p => Same(p, c), cx, cy, half);

        /// <summary>
        /// The box spans cx-half to cx+half inclusive on both axes, clipped to 0..W-1 and 0..H-1;
        /// with the default half of 2000 it covers the whole window. Example: cx 512, half 2 scans
        /// x 510..514, a 5 by 5 box.
        /// </summary>
        static int Count(byte[] shot, Func<Color, bool> match, int cx, int cy, int half)
        {
            var n = 0;
            for (var y = Math.Max(0, cy - half); y < Math.Min(H, cy + half + 1); y++)
                for (var x = Math.Max(0, cx - half); x < Math.Min(W, cx + half + 1); x++)
                    if (match(Pixel(shot, x, y))) n++;
            return n;
        }

        /// <summary>Where the last frame's camera put this world point on screen.</summary>
        static Vector2i ToScreen(float x, float y, float z)
        {
            // Rounding to whole pixels lets the result index a Grab directly.
            var s = GameHost.Run(() => Helpers.GetScreenFromWorld(x, y, z));
            return new Vector2i((int)Math.Round(s.X), (int)Math.Round(s.Y));
        }

        /// <summary>
        /// Keeps the margin from the left and right, the margin plus 32 from the top, but a fixed
        /// 100 from the bottom whatever the margin; with margin 10 a point passes for x 10..1013
        /// and y 42..667.
        /// </summary>
        static bool OnScreen(Vector2i p, int margin) => p.X >= margin && p.Y >= margin + 32 && p.X < W - margin && p.Y < H - 100;

        [Fact]
        public void TextureStepLoadsTheSheetAndEverySprite()
        {
            GameHost.Start();
            var log = GameHost.Log();
            // Only the log written before the loading screen finished is searched, so the checks
            // see the startup load alone.
            log = log.Substring(0, log.IndexOf("Loadscreen done."));
            Assert.Contains("DrawManager: loaded texture sheet01 base/textures/sheet01.png", log);
            Assert.Contains("DrawManager: loaded 1 textures and 22 sprites", log);
            Assert.DoesNotContain("*** DrawManager", log);

            string[] used = { "phone", "arrow", "cursor", "tile_default", "tile_unpassable", "npc", "person", "ship", "building", "bountystation" };
            // Adds portrait00 to portrait11; the 10 named sprites plus these 12 are the 22 the log
            // reports.
            used = used.Concat(Enumerable.Range(0, 12).Select(i => "portrait" + i.ToString("00"))).ToArray();
            GameHost.Run(() =>
            {
                Assert.Equal(used.OrderBy(n => n), DrawManager.getImagenames.OrderBy(n => n));
                var sheet = DrawManager.GetImage("sheet01");
                Assert.Equal("512x256", sheet.Size.X + "x" + sheet.Size.Y);
                foreach (var name in used)
                {
                    var s = DrawManager.GetSpriteData(name);
                    // Every sprite rectangle must fit inside the 512 by 256 sheet.
                    Assert.True(s.StartX + s.Width <= 512 && s.StartY + s.Height <= 256, name);
                }
                var cursor = DrawManager.GetSpriteData("cursor");
                Assert.Equal("384,64,16,16", Rect(DrawManager.GetSpriteTextureRect("cursor")));
                // Texture coordinates are pixel edges divided by the sheet size: 384/512 = 0.75,
                // 64/256 = 0.25, (384+16)/512 = 0.78125, (64+16)/256 = 0.3125.
                Assert.Equal(new[] { 0.75f, 0.25f, 0.78125f, 0.3125f }, new[] { cursor.oglX1, cursor.oglY1, cursor.oglX2, cursor.oglY2 });
            });
        }

        [Fact]
        public void NewRunDrawsStarsPlanetsAndShipInSpace()
        {
            NewRun();
            GameHost.Run(() =>
            {
                var entities = Globals.universescape.GetEntityList;
                // A fresh run has 8 planets, one gas station, one warp gate and exactly one planet
                // with a bounty station; the 300 fuel and 200 cash checked here are the baselines
                // the fuel and damage tests measure from.
                Assert.Equal(8, entities.OfType<Planet>().Count());
                Assert.Single(entities.OfType<GasStation>());
                Assert.Single(entities.OfType<WarpGate>());
                Assert.Single(entities.OfType<Planet>(), p => GameHost.Field<bool>(p, "hasBountystation"));
                Assert.Equal(512, GameHost.Field<Vector3f[]>(Globals.universescape, "starPositions").Length);
                Assert.Equal(10, Globals.bountyjobs.Count);
                Assert.Equal(200, Globals.player.cash);
                Assert.Equal(300, Globals.ship.fuelAmount);
            });

            // The ship 500 below the bounty station's planet, which is then in view above it.
            var station = GameHost.Run(() => Globals.universescape.GetEntityList.OfType<Planet>().First().GetPosition);
            ShipTo(station + new Vector2f(0, -500));
            var shot = Grab();
            var ship = GameHost.Run(() => Globals.ship.GetPosition);
            var st = ToScreen(station.X, station.Y, 0);
            Assert.True(Same(Color.White, Pixel(shot, st.X, st.Y)), "bounty station");
            // The ship: a white sprite where the camera puts it, the centre of the window.
            var s = ToScreen(ship.X, ship.Y, 1);
            Assert.InRange(s.X, W / 2 - 2, W / 2 + 2);
            Assert.InRange(s.Y, H / 2 - 2, H / 2 + 2);
            Assert.True(Same(Color.White, Pixel(shot, s.X, s.Y)), "ship");
            // Stars: points of their own colour all over the window.
            Assert.True(Count(shot, new Color(160, 80, 0)) > 100, "stars");
            // Each planet in view: its outline in its colour and its name in white text.
            var planets = GameHost.Run(() => Globals.universescape.GetEntityList.OfType<Planet>().Select(p => new { p.GetPosition, p.GetSize, p.GetColor }).ToArray());
            var seen = 0;
            foreach (var p in planets)
            {
                // edge is the planet's rightmost world point, its centre plus its size in x, and
                // label lies size+64 below the centre in world y; planets whose edge or label
                // falls near the border are skipped, not failed.
                var edge = ToScreen(p.GetPosition.X + p.GetSize, p.GetPosition.Y, 0);
                var label = ToScreen(p.GetPosition.X, p.GetPosition.Y - (p.GetSize + 64), 0);
                if (!OnScreen(edge, 10) || !OnScreen(label, 80)) continue;
                seen++;
                // A 5 by 5 box at the edge must hold the planet colour; the 41 by 41 box at the
                // label needs over 20 white pixels.
                Assert.True(Count(shot, p.GetColor, edge.X, edge.Y, 2) > 0, "planet outline");
                Assert.True(Count(shot, Color.White, label.X, label.Y, 20) > 20, "planet name");
            }
            Assert.True(seen > 0);
            // The depth buffer holds the world: the point under the ship is the ship.
            GameHost.Run(() =>
            {
                // GetOGLPos maps the ship's screen pixel back through the depth buffer, so it must
                // land within 3 units of the ship in x and y and at a depth of 0 to 2, the ship
                // being drawn at Z 1.
                var hit = DrawManager.GetOGLPos(s.X, s.Y);
                Assert.InRange(hit[0], ship.X - 3, ship.X + 3);
                Assert.InRange(hit[1], ship.Y - 3, ship.Y + 3);
                Assert.InRange(hit[2], 0, 2);
                Assert.True(DrawManager.PointInFrustum(ship.X, ship.Y, 1));
                // A point 100000 units away in x, and one at Z 5000, must both fall outside the
                // view.
                Assert.False(DrawManager.PointInFrustum(ship.X + 100000, ship.Y, 1));
                Assert.False(DrawManager.PointInFrustum(ship.X, ship.Y, 5000));
            });
        }

        [Fact]
        public void WasdTurnsAndThrustsTheShipAndBurnsFuel()
        {
            NewRun();
            var fuel = GameHost.Run(() => Globals.ship.fuelAmount);
            // Each key pairs with the world direction it should push the ship: w +y, d +x, s -y, a
            // -x.
            foreach (var k in new[] { new { key = "w", x = 0, y = 1 }, new { key = "d", x = 1, y = 0 }, new { key = "s", x = 0, y = -1 }, new { key = "a", x = -1, y = 0 } })
            {
                // Velocity is reset each round so motion left from the previous key can't count
                // toward this one.
                GameHost.Run(() => Globals.ship.SetVelocity(new Vector2f(0, 0)));
                GameHost.Xdo("keydown " + k.key);
                // The key is held 50 frames before sampling, then displacement is measured over 10
                // more frames.
                GameHost.Frames(50);
                var p1 = GameHost.Run(() => Globals.ship.GetPosition);
                GameHost.Frames(10);
                var p2 = GameHost.Run(() => Globals.ship.GetPosition);
                // The green trail is drawn behind the ship (the window's y runs down).
                var shot = Grab();
                // The box sits 60 pixels behind the window centre, opposite the thrust: for w
                // (0,1) it is centred at 512,444, below the ship on screen. It is 61 by 61 and
                // needs more than 10 green pixels.
                Assert.True(Count(shot, c => c.G > 120 && c.R < 100 && c.B < 100, W / 2 - k.x * 60, H / 2 + k.y * 60, 30) > 10, k.key + " trail");
                GameHost.Xdo("keyup " + k.key);
                // along projects the displacement on the key's direction and across takes the
                // other axis: for w along = dy and across = |dx|, for d along = dx and across =
                // |dy|. The ship must move over 20 units, more forward than sideways.
                var along = (p2.X - p1.X) * k.x + (p2.Y - p1.Y) * k.y;
                var across = Math.Abs((p2.X - p1.X) * k.y + (p2.Y - p1.Y) * k.x);
                Assert.True(along > 20 && along > across, k.key + " moved " + (p2 - p1));
            }
            GameHost.Frames(3);
            var burnt = GameHost.Run(() => Globals.ship.fuelAmount);
            // The four thrusts together burn 6 to 10 fuel; with the keys up, another 60 frames
            // must burn none.
            Assert.InRange(burnt, fuel - 10, fuel - 6);
            GameHost.Frames(60);
            Assert.Equal(burnt, GameHost.Run(() => Globals.ship.fuelAmount));
            GameHost.Run(() =>
            {
                var hud = Globals.player.GetHud;
                // The HUD strings must match the ship, the player and the game's own date and time
                // formatting.
                Assert.Equal("FUEL " + burnt, GameHost.Field<Text>(hud, "fuelText").DisplayedString);
                Assert.Equal("$200", GameHost.Field<Text>(hud, "cashText").DisplayedString);
                Assert.Equal(Helpers.ParseDate(Globals.date, Globals.DEFAULTYEAR), GameHost.Field<Text>(hud, "dateText").DisplayedString);
                Assert.Equal(Helpers.ParseTime(Globals.time), GameHost.Field<Text>(hud, "timeText").DisplayedString);
            });
        }

        [Fact]
        public void WheelZoomsBackspaceResetsAndCtrlMouseRotatesTheCamera()
        {
            NewRun();
            Func<Vector3f> pos = () => GameHost.Run(() => Globals.universescape.GetCamera.Position);
            Func<Vector3f> angle = () => GameHost.Run(() => Globals.universescape.GetCamera.Angle);
            // click 5 is a wheel step down and zooms out 512 units: -2048 becomes -2560; two click
            // 4 steps then bring it to -1536.
            GameHost.Xdo("click 5");
            GameHost.Frames(10);
            Assert.Equal(-2560, pos().Z);
            GameHost.Xdo("click 4");
            GameHost.Frames(10);
            GameHost.Xdo("click 4");
            GameHost.Frames(10);
            Assert.Equal(-1536, pos().Z);
            // A middle-button press brings the zoom to -512 over the following frames; the next
            // wheel step down then gives -1024.
            GameHost.Xdo("mousedown 2");
            GameHost.Frames(2);
            GameHost.Xdo("mouseup 2");
            GameHost.Frames(40);
            Assert.Equal(-512, pos().Z);
            GameHost.Xdo("click 5");
            GameHost.Frames(10);
            Assert.Equal(-1024, pos().Z);

            // With left Control held, moving the mouse by -40,-30 turns the camera; the ranges
            // allow Z near 320 and X near 60, while the reset below expects X 90 and Z 0.
            GameHost.Xdo("keydown Control_L");
            GameHost.Frames(2);
            GameHost.Xdo("mousemove_relative -- -40 -30");
            GameHost.Frames(3);
            GameHost.Xdo("keyup Control_L");
            GameHost.Frames(2);
            var turned = angle();
            Assert.InRange(turned.Z, 310, 330);
            Assert.InRange(turned.X, 55, 65);

            GameHost.Key("BackSpace");
            GameHost.Frames(40);
            var reset = angle();
            Assert.Equal(-512, pos().Z);
            Assert.Equal(90, reset.X, 2);
            // Z may come back just under 360 or just over 0, so both sides of the wrap are
            // accepted.
            Assert.True(reset.Z < 0.5 || reset.Z > 359.5, "angle Z " + reset.Z);
            var ship = GameHost.Run(() => Globals.ship.GetPosition);
            // After the reset the camera's X is the ship's X negated, compared after casting to
            // int.
            Assert.Equal(-(int)ship.X, pos().X);
        }

        [Fact]
        public void LandWorksNearAPlanetAndNearTheBarOnly()
        {
            NewRun();
            var bar = GameHost.Run(() => Globals.universescape.GetEntityList.OfType<GasStation>().Single().GetPosition);
            var planet = GameHost.Run(() => Globals.universescape.GetEntityList.OfType<Planet>().First().GetPosition);

            // A point far from every planet and the bar: the click must leave Universescape on
            // top.
            ShipTo(new Vector2f(9000, 9000));
            GameHost.Click(LandX, LandY);
            Assert.Equal("Universescape", GameHost.TopScreen);

            ShipTo(bar);
            GameHost.Click(LandX, LandY);
            WaitFor("SpaceStation");
            // Clicked to leave the SpaceStation screen before the planet attempt.
            GameHost.Click(W - 100, H - 50);
            WaitFor("Universescape");

            // 40 units from the planet's centre is still close enough to land, and the planetscape
            // must hold that same Planet object.
            ShipTo(planet + new Vector2f(40, 0));
            GameHost.Click(LandX, LandY);
            WaitFor("Planetscape");
            Assert.Same(GameHost.Run(() => Globals.universescape.GetEntityList.OfType<Planet>().First()), GameHost.Run(() => Globals.planetscape.GetPlanet));
        }

        [Fact]
        public void PlanetDrawsTilesBuildingsAndPeople()
        {
            NewRun();
            ShipTo(GameHost.Run(() => Globals.universescape.GetEntityList.OfType<Planet>().First().GetPosition));
            GameHost.Click(LandX, LandY);
            WaitFor("Planetscape");
            GameHost.Xdo("mousemove 1000 60");
            GameHost.Frames(40);
            // Zoomed out with the wheel, so more of the map is in view.
            for (var i = 0; i < 3; i++)
            {
                // Each click 5 zooms out one step; eight frames let each step settle before the
                // next.
                GameHost.Xdo("click 5");
                GameHost.Frames(8);
            }
            var shot = Grab();
            var planet = GameHost.Run(() => Globals.planetscape.GetPlanet);
            var tiles = GameHost.Run(() => planet.GetTiles);
            int floors = 0, walls = 0, people = 0, buildings = 0;
            for (var x = 0; x < tiles.GetLength(0); x++)
                for (var y = 0; y < tiles.GetLength(1); y++)
                {
                    var t = tiles[x, y];
                    // Tiles are 32 world units, so tile x,y is centred at ((x+0.5)*32,
                    // (y+0.5)*32); tile 2,3 lands at 80,112.
                    var p = ToScreen((x + 0.5f) * 32, (y + 0.5f) * 32, 0);
                    if (!OnScreen(p, 4)) continue;
                    var c = Pixel(shot, p.X, p.Y);
                    // Floors must show their tile colour exactly; the wall check that follows
                    // accepts at most 60 percent of it in each channel and not black, so a tile of
                    // 200,100,50 passes at up to 120,60,30.
                    if (t.Passable && Same(c, t.GetColor)) floors++;
                    // A wall is the same colour, darker.
                    if (!t.Passable && c.R <= t.GetColor.R * 0.6 && c.G <= t.GetColor.G * 0.6 && c.B <= t.GetColor.B * 0.6 && c.R + c.G + c.B > 0) walls++;
                }
            foreach (var e in GameHost.Run(() => planet.GetEntities.ToArray()))
            {
                var p = ToScreen(e.GetPosition.X, e.GetPosition.Y, 1);
                if (!OnScreen(p, 4)) continue;
                var c = Pixel(shot, p.X, p.Y);
                // GetType() == typeof(NPC) counts only entities of exactly NPC, not subclasses,
                // each expected in 160,160,160; buildings, matched with is, must show white.
                if (e.GetType() == typeof(NPC) && Same(c, new Color(160, 160, 160))) people++;
                if (e is Building && Same(c, Color.White)) buildings++;
            }
            Assert.True(floors > 100, "floor tiles " + floors);
            Assert.True(walls > 100, "wall tiles " + walls);
            Assert.True(people > 0, "people");
            Assert.True(buildings > 0, "buildings");
        }

        [Fact]
        public void WarpGateIsClosed30SecondsAndOpen10WithCountdown()
        {
            NewRun();
            var gate = GameHost.Run(() => Globals.universescape.GetEntityList.OfType<WarpGate>().Single());
            ShipTo(gate.GetPosition + new Vector2f(500, 0));
            Func<bool> open = () => GameHost.Run(() => gate.GetIsOpen);
            // Calls Update with that many milliseconds on the game thread, so gate time advances
            // without waiting in real time.
            Action<int> step = ms => GameHost.Run(() => Globals.screenManager.Update(ms));
            // The countdown in the gate's colour at its centre: which pixels it covers.
            Func<Color, string> countdown = c =>
            {
                // Returns a 121 by 61 grid of '1' and '0' around the gate's centre, one character
                // per pixel matching the colour exactly, so two countdowns can be compared as
                // strings.
                var shot = Grab();
                var at = ToScreen(gate.GetPosition.X, gate.GetPosition.Y, 1);
                var cells = new System.Text.StringBuilder();
                for (var y = at.Y - 30; y <= at.Y + 30; y++)
                    for (var x = at.X - 60; x <= at.X + 60; x++)
                        cells.Append(Same(Pixel(shot, x, y), c) ? '1' : '0');
                return cells.ToString();
            };
            var grey = new Color(192, 192, 192);
            var yellow = new Color(255, 224, 0);
            Assert.False(open());
            // Closed at first, with over 20 grey countdown pixels.
            Assert.True(countdown(grey).Count(b => b == '1') > 20);
            var steps = 0;
            // One second per step, capped at 40; the 25 to 30 window allows for time already spent
            // before the loop.
            while (!open() && steps++ < 40)
                step(1000);
            Assert.InRange(steps, 25, 30);
            // Open from here for 10 s (the frames of the two countdowns included), then closed for 30 s.
            var ten = countdown(yellow);
            step(3000);
            var seven = countdown(yellow);
            Assert.True(ten.Count(b => b == '1') > 20 && seven.Count(b => b == '1') > 20);
            // Three seconds later the yellow digits must cover different pixels.
            Assert.NotEqual(ten, seven);
            // Brings open time to just under 10 s: 3000 already stepped plus two Grab frames of
            // FRAME ms each, leaving 100 ms, so the 200 ms step passes the end.
            step(9900 - 3000 - GameHost.FRAME * 2);
            Assert.True(open());
            step(200);
            Assert.False(open());
            // 29900 ms stays just short of the 30 s closed period, where GetIsOpeningSoon must
            // already be set; 200 more opens the gate.
            step(29900);
            Assert.False(open());
            Assert.True(GameHost.Run(() => gate.GetIsOpeningSoon));
            step(200);
            Assert.True(open());
        }

        [Fact]
        public void HitsDamageTheShipShownOnTheHudAndRepairedAtTheBar()
        {
            NewRun();
            var ship = GameHost.Run(() => Globals.ship);
            // Up to 40 bullets, stopping once two distinct damage types are present.
            for (var i = 0; i < 40 && GameHost.Run(() => ship.shipDamages.Select(d => d.GetDamageType).Distinct().Count()) < 2; i++)
            {
                // A shot from behind, flying the way the ship faces: it hits.
                GameHost.Run(() =>
                {
                    var from = ship.GetPosition;
                    // The target is one unit from the ship along its angle, which Math.Cos and
                    // Math.Sin take in radians.
                    var to = from + new Vector2f((float)Math.Cos(ship.GetAngle), (float)Math.Sin(ship.GetAngle));
                    Globals.universescape.GetEntityList.Add(new Bullet(from, to));
                });
                GameHost.Frames(4);
            }
            var names = GameHost.Run(() => ship.shipDamages.Select(d => d.GetName).ToArray());
            Assert.Contains("ENGINE DAMAGE", names);
            Assert.Contains("FUEL LEAK", names);
            // The HUD lists the damages in the same order as shipDamages.
            Assert.Equal(names, GameHost.Run(() => GameHost.Field<Text[]>(Globals.player.GetHud, "shipDmgText").Select(t => t.DisplayedString).ToArray()));
            // A leak burns fuel without thrust.
            GameHost.Frames(100);
            // After 100 frames without thrust the fuel must be below the starting 300.
            Assert.True(GameHost.Run(() => ship.fuelAmount) < 300);

            ShipTo(GameHost.Run(() => Globals.universescape.GetEntityList.OfType<GasStation>().Single().GetPosition));
            GameHost.Click(LandX, LandY);
            WaitFor("SpaceStation");
            var engines = names.Count(n => n == "ENGINE DAMAGE");
            // Each click at 260,350 repairs one engine damage and the click at 260,400 is the
            // final repair; at 20 each, cash falls by 20 per engine plus 20, so two engine damages
            // leave 200-40-20 = 140.
            for (var i = 0; i < engines; i++)
                GameHost.Click(260, 350);
            GameHost.Click(260, 400);
            GameHost.Run(() =>
            {
                Assert.Empty(ship.shipDamages);
                Assert.Empty(GameHost.Field<Text[]>(Globals.player.GetHud, "shipDmgText"));
                Assert.Equal(200 - 20 * engines - 20, Globals.player.cash);
            });
        }

        [Fact]
        public void SpriteViewerListsEverySpriteFiltersAndShowsSizeAndPlace()
        {
            GameHost.ToTitle();
            GameHost.Xdo("mousemove 900 700");
            GameHost.Key("F11");
            WaitFor("DebugMenu", 30);
            GameHost.Click(400, 150);
            WaitFor("SpriteViewer", 30);
            var viewer = GameHost.Run(() => Top());
            Func<MenuButton[]> buttons = () => GameHost.Run(() => GameHost.Field<MenuButton[]>(viewer, "buttons"));
            // The viewer has one button per image name, in DrawManager's order.
            Assert.Equal(GameHost.Run(() => DrawManager.getImagenames), buttons().Select(b => b.name));

            // Typing t, i, l, e narrows the list to the two tile sprites.
            foreach (var c in "tile")
                GameHost.Key(c.ToString());
            Assert.Equal(new[] { "tile_default", "tile_unpassable" }, buttons().Select(b => b.name));

            var second = buttons()[1];
            // Hovering 5 pixels inside the second button shows its size and place on the sheet:
            // tile_unpassable is 32 by 32 at 32,128.
            GameHost.Xdo(string.Format("mousemove {0} {1}", second.PositionX + 5, second.PositionY + 5));
            GameHost.Frames(3);
            Assert.Equal("w: 32  h: 32\nx: 32 y: 128", GameHost.Run(() => GameHost.Field<Text>(viewer, "infoText").DisplayedString));
            GameHost.Key("Escape");
        }

        [Fact]
        public void LaterContentFolderOverridesAndUnknownNamesAreSkipped()
        {
            GameHost.Start();
            // A unique temp folder so runs can't collide; it is deleted in finally.
            var mod = Path.Combine(Path.GetTempPath(), "drawtests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(mod, "textures", "sub"));
            File.Copy(Path.Combine("base", "textures", "blank.png"), Path.Combine(mod, "textures", "sub", "extra.png"));
            File.Copy(Path.Combine("base", "textures", "icon.png"), Path.Combine(mod, "textures", "small.png"));
            // Sprite lines read name, image, x, y, w, h and image lines read name and a path under
            // the folder's textures directory; the other lines are deliberate faults whose outcome
            // is asserted below.
            File.WriteAllText(Path.Combine(mod, "textures.txt"), string.Join("\n",
                "// a mod: a 16x16 sheet01, a new image and sprite, and faults",
                "Phone sheet01 8 4 4 12",
                "sheet01 small.png",
                "extra sub/extra.png",
                "extrasprite extra 0 0 5 15",
                "ghost nosuchimage 0 0 8 8",
                "badnumber sheet01 0 0 x 16",
                "twoparts sheet01 0",
                "missingimage missing.png",
                "phone sheet01 0 0 1 1"));
            try
            {
                // A folder without a list is skipped; the absolute mod folder is read after base.
                GameHost.Run(() => DrawManager.LoadAssets(new[] { Path.Combine(mod, "none"), "base", mod }));
                GameHost.Run(() =>
                {
                    // The mod's rectangle on the mod's sheet01; base sprites now measure against it too.
                    var phone = DrawManager.GetSpriteData("phone");
                    // Lookup ignores case, so PHONE finds phone, and the rectangle kept is
                    // 8,4,4,12 from the first phone line, not the 0,0,1,1 of the last. On the 16
                    // pixel sheet, oglX2 is (8+4)/16 = 0.75, oglY2 is (4+12)/16 = 1, and the base
                    // cursor's 384 becomes oglX1 384/16 = 24.
                    Assert.Equal("8,4,4,12", Rect(DrawManager.GetSpriteTextureRect("PHONE")));
                    Assert.Equal(16u, DrawManager.GetImage("sheet01").Size.X);
                    Assert.Equal(0.75f, phone.oglX2, 4);
                    Assert.Equal(1f, phone.oglY2, 4);
                    Assert.Equal(24f, DrawManager.GetSpriteData("cursor").oglX1, 4);
                    // extra is 15 high, and oglX2 = 5/15 = 1/3 means it is 15 wide too, with oglY2
                    // = 15/15 = 1; as its own image it has an ImageIndex other than phone's.
                    var extra = DrawManager.GetSpriteData("extrasprite");
                    Assert.Equal(15u, DrawManager.GetImage("extra").Size.Y);
                    Assert.NotEqual(phone.ImageIndex, extra.ImageIndex);
                    Assert.Equal(1f / 3, extra.oglX2, 4);
                    Assert.Equal(1f, extra.oglY2, 4);
                    // ghost names no image, badnumber has x for a width, twoparts has three fields
                    // and missingimage names a file that does not exist; none becomes a sprite,
                    // and the missing file gives no image either.
                    foreach (var name in new[] { "ghost", "badnumber", "twoparts", "missingimage" })
                        Assert.Null(DrawManager.GetSpriteData(name));
                    Assert.Null(DrawManager.GetImage("missingimage"));
                    Assert.Null(DrawManager.MakeSprite("ghost"));
                    // An unknown name gives an all-zero rectangle rather than null.
                    Assert.Equal("0,0,0,0", Rect(DrawManager.GetSpriteTextureRect("ghost")));
                    // The 22 base names plus extrasprite, which comes last.
                    Assert.Equal(23, DrawManager.getImagenames.Length);
                    Assert.Equal("extrasprite", DrawManager.getImagenames.Last());
                    // A quad of an unknown sprite is skipped.
                    var before = GameHost.Field<int>(DrawManager.batchManagerQuads, "vertexCounter");
                    DrawManager.batchManagerQuads.AddQuadSquare(0, 0, 0, 32, 32, Color.White, "ghost");
                    Assert.Equal(before, GameHost.Field<int>(DrawManager.batchManagerQuads, "vertexCounter"));
                });
                var log = GameHost.Log();
                Assert.Contains("DrawManager: loaded texture sheet01 " + Path.Combine(mod, "textures", "small.png"), log);
                Assert.Contains("DrawManager: loaded texture extra " + Path.Combine(mod, "textures", "sub", "extra.png"), log);
                Assert.Contains("*** DrawManager: failed to load texture: " + Path.Combine(mod, "textures", "missing.png"), log);
                Assert.Contains("*** DrawManager: failed to load sprite: ghost", log);
                Assert.Contains("*** DrawManager: failed to load sprite: badnumber", log);
                Assert.Contains("*** DrawManager: bad line in " + mod + "/textures.txt: twoparts", log);
                // Two textures: sheet01, replaced by the mod's, and the new extra.
                Assert.Contains("DrawManager: loaded 2 textures and 23 sprites", log);
            }
            finally
            {
                // Reloading the normal folders restores the 512 wide sheet01 for the other tests,
                // which the check after the try confirms.
                GameHost.Run(() => DrawManager.LoadAssets(Globals.contentFolders));
                Directory.Delete(mod, true);
            }
            GameHost.Run(() => Assert.Equal(512u, DrawManager.GetImage("sheet01").Size.X));
        }
    }
}
