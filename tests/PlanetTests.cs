/*
 * Drives the running game from xUnit through GameHost, reading game state inside GameHost.Run and
 * private members through GameHost.Field. Each scenario test starts with NewRun and then chains
 * LandOn, Touchdown, Enter and BlastOff. The ship and player are teleported, and window buttons
 * are clicked or keys sent, so the game's own handlers do the work. SignJob runs that whole chain
 * at the first planet and returns its one active bounty with the player back in space. The rule
 * tests after that swap PathFinder.tiles for small hand-drawn maps, use MinHeap directly, and step
 * the cave generator on a crafted grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;
using Xunit;

namespace bounty1.Tests
{
    /// <summary>
    /// Planets, landing, path finding, buildings, bounties and the player's health, through a new
    /// run and the game's own buttons and keys; then the rules they rest on.
    /// </summary>
    public class PlanetTests : IDisposable
    {
        /// <summary>Each test leaves the game at the title screen.</summary>
        public void Dispose() { GameHost.ToTitle(); }

        // Buttons in the 1024x768 window: LAND in space; LAND or BOARD SHIP, BLAST OFF, ENTER,
        // APPREHEND, CARRY BOUNTY on a planet.
        const int MIDX = 512, SPACE_LAND_Y = 688, SHIP_Y = 728, BLASTOFF_X = 854, ENTER_Y = 692, APPREHEND_Y = 153, CARRY_Y = 256;

        /// <summary>
        /// The field name is a private Text member of the HUD, infoText or healthStateText below,
        /// and its current DisplayedString is returned.
        /// </summary>
        static string HudText(string field) => GameHost.Run(() => GameHost.Field<Text>(Globals.player.GetHud, field).DisplayedString);

        /// <summary>
        /// Every message's body text is joined with newlines, so a test can check with Contains
        /// whether any current message holds a phrase, whatever its position.
        /// </summary>
        static string Messages() => GameHost.Run(() => string.Join("\n",
            GameHost.Field<List<Message>>(Globals.player.GetMessenger, "messages").Select(m => GameHost.Field<Text>(m, "bodyText").DisplayedString)));


        /// <summary>
        /// This is read without GameHost.Run, and every caller here reaches it from inside a Run
        /// block or a FramesUntil condition.
        /// </summary>
        static Planet Here => Globals.planetscape.GetPlanet;

        /// <summary>
        /// Planets come back in the universe's entity order, and the tests rely on index 0 holding
        /// the single bounty station, as the first test asserts.
        /// </summary>
        static Planet[] Planets() => GameHost.Run(() => Globals.universescape.GetEntities.OfType<Planet>().ToArray());

        /// <summary>
        /// The entity's tile coordinates are looked up in the current planet's grid, so this is
        /// true only while the entity stands on floor.
        /// </summary>
        static bool Floor(BaseEntity e) => Here.GetTiles[e.GetTile.X, e.GetTile.Y].Passable;

        static void NewRun()
        {
            // Going to the title first lets a run start whatever screen the last test left on top.
            GameHost.ToTitle();
            GameHost.FramesUntil(() => GameHost.TopIs("TitleScreen"), 30);
            GameHost.Click(MIDX, 568); // GODSPEED SPACE BOUNTY HUNTER
            // Up to 60 frames are allowed for the new run to put the Universescape screen on top.
            GameHost.FramesUntil(() => GameHost.TopIs("Universescape"), 60);
        }

        /// <summary>Flies the ship over the planet (teleport) and presses LAND in space.</summary>
        static void LandOn(Planet planet)
        {
            // Velocity is zeroed along with the teleport so the ship is still over the planet when
            // LAND is pressed a few frames later.
            GameHost.Run(() => { Globals.ship.SetPositionAbsolute(planet.GetPosition); Globals.ship.SetVelocity(new Vector2f(0, 0)); });
            // Three frames run before the click so the game updates with the ship over the planet.
            GameHost.Frames(3);
            GameHost.Click(MIDX, SPACE_LAND_Y);
            // The wait needs both the screen and Here to match, so landing somewhere else does not
            // satisfy it.
            GameHost.FramesUntil(() => GameHost.TopIs("Planetscape") && Here == planet, 30);
        }

        /// <summary>Hovers the ship to the nearest floor tile and presses the planet's LAND.</summary>
        static void Touchdown()
        {
            GameHost.Run(() =>
            {
                Vector2i floor;
                // This snaps the ship's pixel position to the nearest passable tile, and the
                // assert fails the test if the planet has none.
                Assert.True(PathFinder.GetClosestUnblockedTileToPosition(Globals.ship.GetPosition.X, Globals.ship.GetPosition.Y, out floor));
                // SetPosition takes a tile as Vector2i, while SetPositionAbsolute elsewhere takes
                // a pixel Vector2f.
                Globals.ship.SetPosition(floor);
            });
            GameHost.Frames(2);
            GameHost.Click(MIDX, SHIP_Y);
            // The player counts as set down only when unbound from the ship and visible.
            Assert.True(GameHost.Run(() => Globals.player.BindMaster == null && Globals.player.Visible), "LAND did not set the player down");
        }

        /// <summary>If on foot: back to the ship, BOARD SHIP. Then BLAST OFF.</summary>
        static void BlastOff()
        {
            // The player is on foot exactly when it has no BindMaster; aboard, the ship is its
            // BindMaster.
            if (GameHost.Run(() => Globals.player.BindMaster == null))
            {
                GameHost.Run(() => Globals.player.SetPositionAbsolute(Globals.ship.GetPosition));
                // BOARD SHIP shares the SHIP_Y row with the planet's LAND, and the click waits
                // until the ship reports it is landed.
                GameHost.FramesUntil(() => Globals.ship.GetIsLanded, 30);
                GameHost.Click(MIDX, SHIP_Y);
                Assert.True(GameHost.Run(() => Globals.player.BindMaster == Globals.ship), "BOARD SHIP did not board");
            }
            // BLAST OFF sits on the same row as BOARD SHIP, to its right at BLASTOFF_X.
            GameHost.Click(BLASTOFF_X, SHIP_Y);
            GameHost.FramesUntil(() => GameHost.TopIs("Universescape"), 40);
        }

        /// <summary>Stands at the door (any other door moved out of reach, so only its ENTER shows) and presses ENTER.</summary>
        static void Enter(BaseEntity door)
        {
            GameHost.Run(() =>
            {
                // The floor tile farthest from the door is chosen by sorting on negative squared
                // distance. With the door at (64,64), (0,0) scores -8192 and sorts before (60,60)
                // at -32.
                var far = Here.GetPassableTiles.OrderBy(v => -Helpers.GetDistanceSquared(v.X, v.Y, door.GetTile.X, door.GetTile.Y)).First();
                // Every other building or station within 96 pixels of the door is stacked on that
                // far tile, so only this door's ENTER can show. ToList fixes the set before
                // anything moves.
                foreach (var other in Here.GetEntities.Where(e => e != door && (e is Building || e is BountyStation)
                    && Helpers.GetDistance2D(e.GetPosition, door.GetPosition) <= 96).ToList())
                    other.SetPosition(far);
                // The player stands on the door's exact pixel position.
                Globals.player.SetPositionAbsolute(door.GetPosition);
            });
            GameHost.Frames(2);
            GameHost.Click(MIDX, ENTER_Y);
        }

        /// <summary>At the bounty station (first planet): ENTER BOUNTY STATION, click the first card, EXIT, blast off.</summary>
        static BountyJob SignJob()
        {
            // Planet 0 is the one holding the bounty station.
            LandOn(Planets()[0]);
            Touchdown();
            // Single also asserts the landing planet has exactly one station.
            Enter(GameHost.Run(() => Here.GetEntities.OfType<BountyStation>().Single()));
            GameHost.FramesUntil(() => GameHost.TopIs("BountyScreen"), 30);
            // This is the first card's position on the BountyScreen.
            GameHost.Click(600, 200);
            // Single asserts that the click signed exactly one bounty.
            var job = GameHost.Run(() => Globals.player.GetActiveBounties.Single());
            // This is EXIT on the bounty screen; the player is then on foot, so BlastOff walks
            // back and boards first.
            GameHost.Click(904, SHIP_Y);
            GameHost.FramesUntil(() => GameHost.TopIs("Planetscape"), 30);
            BlastOff();
            return job;
        }

        /// <summary>
        /// Ambience is the status of the planet's private audioLoop sound. Every planet plays it
        /// while the ship is in space and stops it while any planet is landed on.
        /// </summary>
        static SoundStatus Ambience(Planet planet) => GameHost.Run(() => GameHost.Field<Sound>(planet, "audioLoop").Status);

        // ---------------------------------------------------------------- jobs

        [Fact]
        public void NewRunMakesCavePlanetsWithNineRegionsACrowdAndBuildings()
        {
            NewRun();
            GameHost.Run(() =>
            {
                var planets = Globals.universescape.GetEntities.OfType<Planet>().ToList();
                // A new run makes exactly eight planets.
                Assert.Equal(8, planets.Count);
                Assert.Single(planets[0].GetEntities.OfType<BountyStation>());
                // The 8 by 8 block of tiles 60 to 67 around the centre (64,64) is floor; this is
                // the station's open block.
                for (int w = -4; w < 4; w++)
                    for (int h = -4; h < 4; h++)
                        Assert.True(planets[0].GetTiles[64 + w, 64 + h].Passable);
                // Tile names read "<REGION> <planet name>". The corners and edge midpoints of the
                // 128 grid, at 0, 64 and 127, each fall in a fixed region.
                var corners = new Dictionary<string, int[]> { { "SOUTHWEST", new[] { 0, 0 } }, { "SOUTH", new[] { 64, 0 } }, { "SOUTHEAST", new[] { 127, 0 } },
                    { "WEST", new[] { 0, 64 } }, { "CENTRAL", new[] { 64, 64 } }, { "EAST", new[] { 127, 64 } },
                    { "NORTHWEST", new[] { 0, 127 } }, { "NORTH", new[] { 64, 127 } }, { "NORTHEAST", new[] { 127, 127 } } };
                foreach (var p in planets)
                {
                    var tiles = p.GetTiles;
                    Assert.Equal(new[] { 128, 128 }, new[] { tiles.GetLength(0), tiles.GetLength(1) });
                    int floor = tiles.Cast<Tile>().Count(t => t.Passable);
                    // Floor must be between a quarter and 19/20 of the 16384 tiles, that is 4096
                    // to 15564.
                    Assert.InRange(floor, 16384 / 4, 16384 * 19 / 20);
                    // The passable list may lack up to 64 tiles, the size of the 8 by 8 block
                    // opened afterwards.
                    Assert.InRange(p.GetPassableTiles.Length, floor - 64, floor); // the station's block is opened after the list is made
                    Assert.All(p.GetPassableTiles, v => Assert.True(tiles[v.X, v.Y].Passable));
                    foreach (var corner in corners)
                        Assert.Equal(corner.Key + " " + p.GetName, tiles[corner.Value[0], corner.Value[1]].GetName);
                    // Across the whole grid, exactly nine distinct regions appear.
                    Assert.Equal(9, tiles.Cast<Tile>().Select(t => t.GetCardinalDir).Distinct().Count());
                    foreach (Cardinal9 c in Enum.GetValues(typeof(Cardinal9)))
                    {
                        var region = p.GetTilesRegion(c);
                        Assert.NotEmpty(region);
                        // Each region's tiles are floor, with names starting with the region in
                        // capitals and a direction whose name starts with the enum value's name.
                        Assert.All(region, v => Assert.True(tiles[v.X, v.Y].Passable && tiles[v.X, v.Y].GetName.StartsWith(c.ToString().ToUpper())
                            && tiles[v.X, v.Y].GetCardinalDir.ToString().StartsWith(c.ToString())));
                    }

                    // Comparing exact types leaves subclasses such as NPC_Bounty out of the crowd.
                    var crowd = p.GetEntities.Where(e => e.GetType() == typeof(NPC)).ToList();
                    Assert.InRange(crowd.Count, 200, 256);
                    Assert.All(crowd, n => Assert.True(tiles[n.GetTile.X, n.GetTile.Y].Passable));
                    var buildings = p.GetEntities.OfType<Building>().ToList();
                    // Each planet has 1 to 24 buildings with distinct names, each owned by that
                    // planet and standing on floor.
                    Assert.InRange(buildings.Count, 1, 24);
                    Assert.Equal(buildings.Count, buildings.Select(b => b.GetName).Distinct().Count());
                    Assert.All(buildings, b => Assert.True(b.GetOwnerPlanet == p && tiles[b.GetTile.X, b.GetTile.Y].Passable));
                    // Before any landing, every planet's ambience is playing.
                    Assert.Equal(SoundStatus.Playing, GameHost.Field<Sound>(p, "audioLoop").Status);
                }
            });
        }

        [Fact]
        public void LandWalkWithKeysBoardAndBlastOff()
        {
            NewRun();
            // This is the station planet, whose centre block is open floor.
            var planet = Planets()[0];
            LandOn(planet);
            GameHost.Run(() =>
            {
                // Landing sets the ship at the centre tile, with the player still bound to it and
                // added to the planet's entities.
                Assert.Equal(new Vector2i(64, 64), Globals.ship.GetTile);
                Assert.Same(Globals.ship, Globals.player.BindMaster);
                Assert.Contains(Globals.player, planet.GetEntities);
                // Landing fills the planet with 16 parked ships.
                Assert.Equal(16, planet.GetEntities.OfType<ParkedShip>().Count());
            });
            // Landing stops the ambience of every planet, not just the visited one.
            Assert.All(Planets(), p => Assert.Equal(SoundStatus.Stopped, Ambience(p)));

            // LAND over a wall does nothing
            GameHost.Run(() => Globals.ship.SetPosition(planet.GetTiles.Cast<Tile>().Select((t, i) => new { t, i }).Where(x => !x.t.Passable)
                .Select(x => new Vector2i(x.i / 128, x.i % 128)).First()));
            GameHost.Frames(2);
            GameHost.Click(MIDX, SHIP_Y);
            // The player still being bound to the ship shows that LAND over a wall was ignored.
            Assert.True(GameHost.Run(() => Globals.player.BindMaster == Globals.ship));
            // Returning to the centre lets Touchdown find floor under the ship.
            GameHost.Run(() => Globals.ship.SetPosition(new Vector2i(64, 64)));
            Touchdown();

            // W is +Y, D is +X, then S and A back, inside the station's open block
            var start = GameHost.Run(() => Globals.player.GetPosition);
            // Each key is held for 10 frames and must move the player over 20 pixels its way: W is
            // +Y, S is -Y, D is +X, A is -X.
            foreach (var key in new[] { "w", "d", "s", "a" })
            {
                var before = GameHost.Run(() => Globals.player.GetPosition);
                GameHost.Xdo("keydown " + key);
                GameHost.Frames(10);
                GameHost.Xdo("keyup " + key);
                // Two frames after keyup let the last movement settle before it is measured.
                GameHost.Frames(2);
                var after = GameHost.Run(() => Globals.player.GetPosition);
                float dx = after.X - before.X, dy = after.Y - before.Y;
                Assert.True(key == "w" ? dy > 20 : key == "s" ? dy < -20 : key == "d" ? dx > 20 : dx < -20, key + " moved " + dx + "," + dy);
            }
            var back = GameHost.Run(() => Globals.player.GetPosition);
            // The four walks must bring the player back within 10 pixels of the start, so the keys
            // move at matching speeds.
            Assert.True(Math.Abs(back.X - start.X) < 10 && Math.Abs(back.Y - start.Y) < 10);

            // a wall stops the walk: stand east of one and hold A
            var edge = GameHost.Run(() => Enumerable.Range(1, 126).SelectMany(x => Enumerable.Range(0, 128).Select(y => new Vector2i(x, y)))
                .First(v => !planet.GetTiles[v.X - 1, v.Y].Passable && planet.GetTiles[v.X, v.Y].Passable));
            GameHost.Run(() => Globals.player.SetPosition(edge));
            GameHost.Xdo("keydown a");
            GameHost.Frames(15);
            GameHost.Xdo("keyup a");
            // Only the tile is compared, so the player may shift within it, but holding A for 15
            // frames must not carry it into the wall.
            Assert.Equal(edge, GameHost.Run(() => Globals.player.GetTile));

            BlastOff();
            GameHost.Run(() =>
            {
                // After take-off the ship sits exactly on the planet's position in space.
                Assert.True(planet.GetPosition.X == Globals.ship.GetPosition.X && planet.GetPosition.Y == Globals.ship.GetPosition.Y);
                Assert.DoesNotContain(Globals.player, planet.GetEntities);
                Assert.DoesNotContain(Globals.ship, planet.GetEntities);
            });
            // Leaving the planet restarts the ambience on every planet.
            Assert.All(Planets(), p => Assert.Equal(SoundStatus.Playing, Ambience(p)));
        }

        [Fact]
        public void CrowdAndBountyWanderTheFloorAndAHitBountyRunsToAParkedShip()
        {
            NewRun();
            // SignJob leaves the player in space with exactly one job.
            var job = SignJob();
            var bounty = GameHost.Run(() => job.GetNPCBounty);
            LandOn(GameHost.Run(() => bounty.GetPlanet));

            // the bounty on a region tile joined to the rest of its region, a parked ship a few steps away
            var home = GameHost.Run(() =>
            {
                // These are the tiles of the bounty's own region on its own planet.
                var region = bounty.GetPlanet.GetTilesRegion(bounty.GetRegion);
                // The bounty's current tile is tried first, then each region tile in order.
                foreach (var tile in new[] { bounty.GetTile }.Concat(region))
                {
                    // steps is the Manhattan distance from the candidate tile.
                    Func<Vector2i, int> steps = v => Math.Abs(v.X - tile.X) + Math.Abs(v.Y - tile.Y);
                    // walk counts the crumbs in FindPath's chain, and it is 0 when FindPath
                    // returns null, that is for no path or the same tile.
                    Func<Vector2i, int> walk = v => { int n = 0; for (var c = PathFinder.FindPath(tile.X, tile.Y, v.X, v.Y, false); c != null; c = c.next) n++; return n; };
                    // This keeps the first floor tile 3 to 6 steps away that is reachable in at
                    // most 10 crumbs.
                    var near = Here.GetPassableTiles.Where(v => steps(v) >= 3 && steps(v) <= 6 && walk(v) > 0 && walk(v) <= 10).Take(1).ToList();
                    // A candidate is skipped unless that near tile exists and one of the first six
                    // region tiles at least 16 steps away is reachable, which keeps the bounty
                    // joined to room to wander.
                    if (near.Count == 0 || !region.Where(v => steps(v) >= 16).Take(6).Any(v => walk(v) > 0))
                        continue;
                    // The parked ship is added a few steps away so a hit bounty has a near ship to
                    // run to.
                    var parked = new ParkedShip();
                    parked.SetPosition(near[0]);
                    Here.AddEntity(parked);
                    bounty.SetPosition(tile);
                    bounty.MoveToTile(tile.X, tile.Y);
                    // The bounty's pixel position is returned as home for the distance checks.
                    return bounty.GetPosition;
                }
                // This throws only when no region tile passed both checks.
                throw new InvalidOperationException("no open floor in the bounty's region");
            });

            var crowd = GameHost.Run(() => Here.GetEntities.Where(e => e.GetType() == typeof(NPC)).ToList());
            // Start positions are kept in crowd order so index i lines up later.
            var from = GameHost.Run(() => crowd.Select(n => n.GetPosition).ToList());
            float bountyWalk = 0;
            // Fifteen rounds of 10 frames each check that everyone stays on floor and record the
            // farthest the bounty got from home.
            for (int i = 0; i < 15; i++)
            {
                GameHost.Frames(10);
                GameHost.Run(() => Assert.All(crowd.Concat(new[] { bounty }), n => Assert.True(Floor(n))));
                bountyWalk = Math.Max(bountyWalk, GameHost.Run(() => Helpers.GetDistance2D(home, bounty.GetPosition)));
            }
            // At least 20 of the crowd must have moved, and the indexed Where compares each NPC
            // with its own start.
            Assert.InRange(GameHost.Run(() => crowd.Where((n, i) => n.GetPosition.X != from[i].X || n.GetPosition.Y != from[i].Y).Count()), 20, 256);
            Assert.True(bountyWalk > 40, "the bounty did not wander");

            // back home, then hit as a punch does
            GameHost.Run(() => { bounty.SetPosition(new Vector2i((int)home.X / 32, (int)home.Y / 32)); bounty.TakeDamage(); });
            // One hit marks the job as on the run.
            Assert.True(GameHost.Run(() => job.IsOnTheRun));
            // The loop allows up to 60 rounds of 10 frames to reach a ship, checking the floor
            // each round.
            for (int i = 0; i < 60 && !GameHost.Run(() => bounty.IsInShip); i++)
            {
                GameHost.Frames(10);
                Assert.True(GameHost.Run(() => Floor(bounty)));
            }
            GameHost.Run(() =>
            {
                Assert.True(bounty.IsInShip, "the bounty never reached a ship");
                var target = GameHost.Field<ParkedShip>(bounty, "targetShip");
                // The private targetShip must be within 32 pixels, and its state must have left
                // idle.
                Assert.True(Helpers.GetDistance2D(target.GetPosition, bounty.GetPosition) <= 32);
                Assert.NotEqual("idle", GameHost.Field<object>(target, "parkedShipState").ToString());
            });
            Assert.Contains(job.GetName + " (", Messages());
            Assert.Contains("hijacked a ship", Messages());
        }

        [Fact]
        public void EnterABuildingMeetsTheAssociateTheBartenderOrNothing()
        {
            NewRun();
            var job = SignJob();
            // Only the first associate is met in this test.
            var associate = GameHost.Run(() => job.GetAssociates[0]);
            var bounty = GameHost.Run(() => job.GetNPCBounty);
            var region = GameHost.Run(() => bounty.GetRegion);
            // met is the planet holding the associate's building.
            var met = GameHost.Run(() => associate.GetLocation.GetOwnerPlanet);
            Action meet = () =>
            {
                // The associate's waiting time is set to now, as reading their message does.
                GameHost.Run(() => associate.SetWaitingTime(Globals.time)); // as reading their message does
                Enter(associate.GetLocation);
                // The associate's message names the bounty's region and its planet.
                Assert.Contains(string.Format("{0} is on the {1} region of planet {2}.", job.GetName, region, GameHost.Run(() => bounty.GetPlanet.GetName)), Messages());
                Assert.Equal(1, GameHost.Run(() => associate.GetMeetingCount));
            };
            // a building in another region than the bounty's, or moved into that region
            Func<bool, Building> pick = inRegion => GameHost.Run(() =>
            {
                var b = Here.GetEntities.OfType<Building>().First(x => x != associate.GetLocation && Here.GetTiles[x.GetTile.X, x.GetTile.Y].GetCardinalDir != region);
                if (inRegion)
                    b.SetPosition(Here.GetPassableTiles.First(v => Here.GetTiles[v.X, v.Y].GetCardinalDir == region));
                return b;
            });

            // on another planet than the bounty's, its region's bartender has not seen it
            LandOn(met != GameHost.Run(() => bounty.GetPlanet) ? met : Planets().First(p => p != bounty.GetPlanet));
            Touchdown();
            if (GameHost.Run(() => Here == met))
                meet();
            // Off the bounty's planet, even a building in a region of the same name shows NOTHING
            // HERE.
            Enter(pick(true));
            Assert.Equal("NOTHING HERE", HudText("infoText"));
            BlastOff();

            LandOn(GameHost.Run(() => bounty.GetPlanet));
            Touchdown();
            if (GameHost.Run(() => Here == met))
                meet();
            // On the bounty's planet, a building outside its region also shows nothing and leaves
            // Planetscape on top.
            Enter(pick(false));
            Assert.Equal("NOTHING HERE", HudText("infoText"));
            Assert.True(GameHost.Run(() => GameHost.TopIs("Planetscape")));
            var inn = pick(true);
            Enter(inn);
            GameHost.FramesUntil(() => GameHost.TopIs("BartenderPopup"), 30);
            // The popup's private arrowAngle is compared with the negated inn-to-bounty angle in
            // degrees, read from the top screen.
            var miss = GameHost.Run(() => Helpers.RadianToDegree(-Helpers.GetVectorAngle(inn.GetPosition, bounty.GetPosition))
                - GameHost.Field<float>(GameHost.Field<List<Screen>>(Globals.screenManager, "screens").Last(), "arrowAngle"));
            // Adding 540 and taking modulo 360 minus 180 wraps the difference into -180 to 180;
            // 358 becomes -2 and -358 becomes 2.
            Assert.InRange((miss + 540) % 360 - 180, -5, 5); // the arrow points at the bounty (which walks on meanwhile)
            // Return closes the popup.
            GameHost.Key("Return");
            GameHost.FramesUntil(() => GameHost.TopIs("Planetscape"), 30);
        }

        [Fact]
        public void BountyOnlyOnItsOwnPlanetSpottedApprehendedPunchedAndCarried()
        {
            NewRun();
            var job = SignJob();
            var bounty = GameHost.Run(() => job.GetNPCBounty);
            var home = GameHost.Run(() => bounty.GetPlanet);
            // On any other planet, no NPC_Bounty exists.
            LandOn(Planets().First(p => p != home));
            Assert.Empty(GameHost.Run(() => Here.GetEntities.OfType<NPC_Bounty>().ToList()));
            BlastOff();

            LandOn(home);
            GameHost.Run(() =>
            {
                Assert.Same(bounty, Here.GetEntities.OfType<NPC_Bounty>().Single());
                // The bounty's tile lies inside its assigned region.
                Assert.Contains(bounty.GetTile, home.GetTilesRegion(bounty.GetRegion));
                Here.GetEntities.RemoveAll(e => e is ParkedShip); // nowhere to flee, so the fight stays on foot
            });
            Touchdown();

            // follow keeps the player on the bounty's pixel position and returns its hitpoints, so
            // each call both chases and measures.
            Func<int> follow = () => GameHost.Run(() => { Globals.player.SetPositionAbsolute(bounty.GetPosition); return bounty.GetHitpoints; });
            int full = follow();
            GameHost.Frames(2);
            // Two frames beside the bounty are enough for the HUD to report it spotted.
            Assert.Equal("BOUNTY SPOTTED", HudText("infoText"));
            Assert.True(GameHost.Run(() => bounty.IsDiscovered && GameHost.Field<MenuButton>(Globals.player, "combatButton").active));
            // APPREHEND is the combat button, shown only once the bounty is spotted.
            GameHost.Click(MIDX, APPREHEND_Y);
            Assert.True(GameHost.Run(() => Globals.player.GetCombatMode));
            // The loop waits up to 60 frames for combat mode to land one hit.
            for (int i = 0; i < 60 && follow() == full; i++)
                GameHost.Frames(1);
            // Exactly one hitpoint is lost, and the hit makes the bounty hostile and puts the job
            // on the run.
            Assert.Equal(full - 1, follow());
            Assert.True(GameHost.Run(() => bounty.IsHostile && job.IsOnTheRun));
            // Hitpoints are brought down to 1 directly so that combat's next hit takes the last
            // one.
            GameHost.Run(() => { while (bounty.GetHitpoints > 1) bounty.TakeDamage(); });
            for (int i = 0; i < 60 && follow() > 0; i++)
                GameHost.Frames(1);
            Assert.Equal(0, follow());
            GameHost.Frames(2);
            // CARRY BOUNTY appears once the bounty is at 0 hitpoints.
            Assert.True(GameHost.Run(() => GameHost.Field<MenuButton>(Globals.player, "carryButton").active), "no CARRY BOUNTY");
            GameHost.Click(MIDX, CARRY_Y);
            // Carrying marks the job ready to claim and removes the bounty from the planet.
            Assert.True(GameHost.Run(() => job.GetReadyToBeClaimed));
            GameHost.Frames(2);
            Assert.DoesNotContain(bounty, GameHost.Run(() => Here.GetEntities.ToList()));
            Assert.Contains(string.Format("You're carrying the bounty target ({0})", job.GetName), Messages());
        }

        [Fact]
        public void BulletsInjureThePlayerOnFootOnly()
        {
            NewRun();
            LandOn(Planets()[0]);
            Touchdown();
            // Each bullet starts at the player and heads 100 pixels toward +Y.
            Action<int> shoot = n => GameHost.Run(() =>
            {
                for (int i = 0; i < n; i++)
                    Here.AddEntity(new Bullet(Globals.player.GetPosition, Globals.player.GetPosition + new Vector2f(0, 100)));
            });
            shoot(3);
            GameHost.Frames(6);
            // Three bullets give three injuries, the bullets are used up, and three injuries read
            // as INJURED.
            Assert.Equal(3, GameHost.Run(() => Globals.player.GetInjuryCount));
            Assert.Empty(GameHost.Run(() => Here.GetEntities.OfType<Bullet>().ToList()));
            Assert.Equal("HEALTH: INJURED", HudText("healthStateText"));

            GameHost.FramesUntil(() => Globals.ship.GetIsLanded, 30);
            // The player is on foot at the ship's spot, so this click boards it.
            GameHost.Click(MIDX, SHIP_Y); // BOARD SHIP
            shoot(2);
            GameHost.Frames(6);
            // Aboard the ship, the two new bullets add no injuries.
            Assert.Equal(3, GameHost.Run(() => Globals.player.GetInjuryCount));
        }

        // ---------------------------------------------------------------- rules

        [Fact]
        public void HealthStagesAtThreeFiveSevenAndNineteenInjuriesAndTheImminentCountdown()
        {
            NewRun();
            GameHost.Run(() =>
            {
                var player = Globals.player;
                Func<string> hud = () => GameHost.Field<Text>(player.GetHud, "healthStateText").DisplayedString;
                var stages = new List<Player.HealthState>();
                // The states after injuries 1 to 7 are good, good, injured, injured, critical,
                // critical, deathImminent, so the stages start at 3, 5 and 7.
                for (int i = 0; i < 7; i++)
                {
                    player.TakeDamage(1);
                    stages.Add(player.GetHealthState);
                }
                Assert.Equal(new[] { Player.HealthState.good, Player.HealthState.good, Player.HealthState.injured, Player.HealthState.injured,
                    Player.HealthState.critical, Player.HealthState.critical, Player.HealthState.deathImminent }, stages.ToArray());
                // The seventh injury brings death imminent and leaves 120 - 10 = 110 s on the
                // timer.
                Assert.Equal("110.0", player.GetImminentDeathTimer); // each hit at death's door takes 10 s off two minutes
                player.TakeDamage(1);
                Assert.Equal("100.0", player.GetImminentDeathTimer);
                // Two heals from 8 injuries leave 6, which is critical.
                player.HealDamage(1); // as the clinic does
                player.HealDamage(1);
                Assert.Equal("HEALTH: CRITICAL", hud());
                player.Update(16);
                // An update while out of death imminent resets the timer to the full 120.0.
                Assert.Equal("120.0", player.GetImminentDeathTimer);
                player.TakeDamage(1);
                // With 110 s left after that hit, 60000 leaves 50 s, so the HUD still reads DEATH
                // IMMINENT; the next 50000 uses the rest.
                player.Update(60000);
                Assert.Equal("HEALTH: DEATH IMMINENT", hud());
                player.Update(50000);
                Assert.Equal(Player.HealthState.dead, player.GetHealthState);
                Assert.Equal("HEALTH: DEAD", hud());
                // A dead player takes no more injuries, so the count stays at 7.
                player.TakeDamage(1);
                Assert.Equal(7, player.GetInjuryCount);

                while (player.GetInjuryCount > 0)
                    player.HealDamage(1);
                player.Update(16);
                Assert.Equal("HEALTH: GOOD", hud());
                // Hits 7 to 18 take 12 × 10 = 120 s, so the timer reaches 0.0 without death; the
                // 19th injury kills.
                for (int i = 0; i < 18; i++)
                    player.TakeDamage(1);
                Assert.Equal(Player.HealthState.deathImminent, player.GetHealthState);
                Assert.Equal("0.0", player.GetImminentDeathTimer);
                player.TakeDamage(1);
                Assert.Equal(Player.HealthState.dead, player.GetHealthState);
            });
        }

        /// <summary>
        /// Rows are listed top to bottom as y = 0 upward. '.' is floor and any other character is
        /// wall, and the width comes from the first row.
        /// </summary>
        static Tile[,] Map(params string[] rows)
        {
            var map = new Tile[rows[0].Length, rows.Length];
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[0].Length; x++)
                {
                    map[x, y] = new Tile(x, y);
                    map[x, y].SetPassable(rows[y][x] == '.');
                }
            return map;
        }

        /// <summary>
        /// The game is started, PathFinder's static grid is swapped for the map inside Run, and the
        /// finally block restores it even when an assert throws.
        /// </summary>
        static void WithTiles(Tile[,] map, Action test)
        {
            GameHost.Start();
            GameHost.Run(() =>
            {
                var saved = PathFinder.tiles;
                PathFinder.tiles = map;
                try { test(); }
                finally { PathFinder.tiles = saved; }
            });
        }

        [Fact]
        public void PathGoesAroundAWallAndNeverIntoAClosedPocket()
        {
            // Column 4 is wall in rows 0 to 4, so row 5 is the only way east. Tile (7,2) is floor
            // ringed by wall.
            WithTiles(Map(
                "....#.....",
                "....#.###.",
                "....#.#.#.",
                "....#.###.",
                "....#.....",
                ".........."), () =>
            {
                var crumb = PathFinder.FindPath(1, 1, 9, 2, false);
                var steps = new List<BreadCrumb>();
                for (var c = crumb; c != null; c = c.next)
                    steps.Add(c);
                // The chain starts on the start tile and ends on the goal.
                Assert.Equal(new[] { 1, 1, 9, 2 }, new[] { steps[0].posX, steps[0].posY, steps.Last().posX, steps.Last().posY });
                // Every step moves one tile up, down, left or right, and onto floor.
                for (int i = 1; i < steps.Count; i++)
                    Assert.True(Math.Abs(steps[i].posX - steps[i - 1].posX) + Math.Abs(steps[i].posY - steps[i - 1].posY) == 1
                        && PathFinder.tiles[steps[i].posX, steps[i].posY].Passable);
                // The path must pass through (4,5), the only gap under the wall.
                Assert.Contains(steps, s => s.posX == 4 && s.posY == 5);
                Assert.True(PathFinder.FindPathCost(1, 1, 9, 2, false) > 0);
                Assert.Equal(100, PathFinder.FindPathCost(1, 1, 2, 1, false)); // one step costs 100

                // (7,2) is floor but walled in; off the map and "already there" give no path either
                Assert.True(PathFinder.tiles[7, 2].Passable);
                // An enclosed goal gets a null path and a cost of 0.
                Assert.Null(PathFinder.FindPath(1, 1, 7, 2, false));
                Assert.Equal(0, PathFinder.FindPathCost(1, 1, 7, 2, false));
                // x = 10 lies past the 10-wide map, and a start equal to the goal also gives null.
                Assert.Null(PathFinder.FindPath(1, 1, 10, 2, false));
                Assert.Null(PathFinder.FindPath(1, 1, 1, 1, false));
                // IsValid is a bounds check: (9,5) is inside, while (10,5) and (0,-1) are not.
                Assert.True(PathFinder.IsValid(new Vector2i(9, 5)));
                Assert.False(PathFinder.IsValid(new Vector2i(10, 5)) || PathFinder.IsValid(new Vector2i(0, -1)));
            });
        }

        [Fact]
        public void ABlockedSpotSnapsToTheNearestFloorTile()
        {
            // The lone floor tile is (3,2), and the bottom row y = 6 is all floor.
            WithTiles(Map(
                "#######",
                "#######",
                "###.###",
                "#######",
                "#######",
                "#######",
                "......."), () =>
            {
                Vector2i tile;
                // Pixels are divided by 32 into tiles, so (112,80) is tile (3,2).
                Assert.True(PathFinder.GetClosestUnblockedTileToPosition(3 * 32 + 16, 2 * 32 + 16, out tile)); // on floor already
                Assert.Equal(new Vector2i(3, 2), tile);
                // Pixel (37,101) is tile (1,3), which is 2 and 1 off from (3,2) but 3 rows above
                // the floor row.
                Assert.True(PathFinder.GetClosestUnblockedTileToPosition(1 * 32 + 5, 3 * 32 + 5, out tile)); // nearer the lone tile
                Assert.Equal(new Vector2i(3, 2), tile);
                // Pixel (165,165) is tile (5,5), one row above (5,6) and farther from (3,2).
                Assert.True(PathFinder.GetClosestUnblockedTileToPosition(5 * 32 + 5, 5 * 32 + 5, out tile)); // next to the bottom row
                Assert.Equal(new Vector2i(5, 6), tile);
            });
            // A grid with no floor makes the snap return false.
            WithTiles(Map("###", "###"), () =>
            {
                Vector2i tile;
                Assert.False(PathFinder.GetClosestUnblockedTileToPosition(40, 40, out tile));
            });
        }

        [Fact]
        public void HeapGivesTheCheapestCrumbFirstAndGrows()
        {
            // The fixed seed makes the costs, -50 to 49, the same on every run, duplicates
            // included.
            var random = new Random(5);
            // A capacity of 2 forces the heap to grow many times during 200 adds.
            var heap = new MinHeap<BreadCrumb>(2);
            var costs = Enumerable.Range(0, 300).Select(i => random.Next(-50, 50)).ToList();
            var taken = new List<int>();
            foreach (var cost in costs.Take(200))
                heap.Add(new BreadCrumb(0, 0) { cost = cost });
            for (int i = 0; i < 50; i++)
                taken.Add(heap.ExtractFirst().cost);
            foreach (var cost in costs.Skip(200))
                heap.Add(new BreadCrumb(0, 0) { cost = cost });
            Assert.Equal(250, heap.Count);
            while (heap.Count > 0)
                taken.Add(heap.ExtractFirst().cost);
            var first = costs.Take(200).OrderBy(c => c).ToList();
            // The first 50 taken must be the 50 cheapest of the first 200.
            Assert.Equal(first.Take(50), taken.Take(50));
            // The rest must come out sorted, mixing the 150 left with the 100 added later.
            Assert.Equal(first.Skip(50).Concat(costs.Skip(200)).OrderBy(c => c), taken.Skip(50));
        }

        [Fact]
        public void CaveSmoothingKillsLoneFloorBirthsCrowdedWallsAndTheEdgeCountsAsFloor()
        {
            GameHost.Start();
            GameHost.Run(() =>
            {
                var gen = new Planetgen_cave();
                var map = new Tile[128, 128];
                for (int x = 0; x < 128; x++)
                    for (int y = 0; y < 128; y++)
                        map[x, y] = new Tile(x, y);
                // The numbers are (x,y) pairs grouped two at a time, with x first and y last.
                // Every other tile stays a wall.
                foreach (var f in new[] { 10, 10,  20, 20, 19, 20, 21, 20, 20, 21,  49, 49, 50, 49, 51, 49, 49, 50, 51, 50,  79, 79, 80, 79, 81, 79, 79, 80 }
                    .Select((v, i) => new { v, i }).GroupBy(x => x.i / 2, x => x.v))
                    map[f.First(), f.Last()].SetPassable(true);
                // lone floor (10,10); floor (20,20) with 3 floor neighbours; walls (50,50) with 5 and (80,80) with 4
                Assert.Equal(new[] { 0, 3, 5, 4, 5, 3 }, new[] { gen.CountAliveNeighbours(map, 10, 10), gen.CountAliveNeighbours(map, 20, 20),
                    gen.CountAliveNeighbours(map, 50, 50), gen.CountAliveNeighbours(map, 80, 80),
                    gen.CountAliveNeighbours(map, 0, 0), gen.CountAliveNeighbours(map, 0, 64) }); // off the map counts as floor

                var next = gen.DoSimulationStep(map);
                // Floor with 3 neighbours survives while (19,20), with 2, dies; walls with 5
                // become floor and walls with 4 or 3 stay wall.
                Assert.Equal(new[] { false, true, false, true, false, true, false },
                    new[] { next[10, 10], next[20, 20], next[19, 20], next[50, 50], next[80, 80], next[0, 0], next[0, 64] }.Select(t => t.Passable).ToArray());
                // DoSimulationStep returns a new grid and leaves the old one unchanged.
                Assert.True(map[19, 20].Passable && !map[50, 50].Passable, "the step wrote into the old map");

                var cave = gen.Generate();
                Assert.Equal(new[] { 128, 128 }, new[] { cave.GetLength(0), cave.GetLength(1) });
                // The corners are floor because the edge counts as floor during smoothing.
                Assert.True(cave[0, 0].Passable && cave[127, 127].Passable);
            });
        }
    }
}
