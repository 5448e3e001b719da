/*
 * Runs the on-planet scene for one `Planet`. The constructor points the pathfinder at the planet's
 * tiles, registers the scene in `Globals`, and spawns the player's bounty NPCs that belong here.
 * Each frame, `Update` moves the camera and updates or culls the planet's entities, `UpdateInput`
 * handles buttons and debug keys, and the two draw methods render them. The LAND, BLAST OFF and
 * BOARD SHIP buttons move the player between walking, flying the ship and leaving for the universe
 * screen. Blast-off also launches enemy and buddy ships into the universe entity list.
 */
using Tao.OpenGl;
using SFML.Graphics;
using SFML.Window;
using System;
using System.Collections.Generic;
using System.Linq;

namespace bounty1
{
    public class Planetscape : Screen
    {
        Camera camera;

        public Camera GetCamera { get { return camera; } }
        /// <summary>
        /// Mouse position in world coordinates, refreshed by `Draw3D` and read by `UpdateInput` on
        /// the next frame.
        /// </summary>
        int[] oglMousePos;

        int hoverEntity;

        Planet planet;
        public Planet GetPlanet
        {
            get { return planet; }
        }

        MenuButton boardbutton;
        List<MenuButton> shipButtons;
        /// <summary>
        /// Milliseconds during which `Draw3D` keeps wiping the ship's trails after the scene opens.
        /// </summary>
        int clearTrailTimer = 200;

        /// <summary>
        /// Throttles bullet checks; see `UpdateCollision`.
        /// </summary>
        int collisionTimer;
        public Planetscape(Planet _planet)
        {
            this.planet = _planet;
            this.transitionOnTime = 10;
            this.transitionOffTime = 10;
            hoverEntity = -1;
            oglMousePos = new int[3];
            camera = new Camera();

            // naughty!
            PathFinder.tiles = planet.GetTiles;
            Globals.planetscape = this;
            PathFinder.passableTiles = planet.GetPassableTiles;

            // buttons
            shipButtons = new List<MenuButton>();
            MenuButton landbutton = new MenuButton((int)Globals.screenManager.App.Size.X / 2, (int)Globals.screenManager.App.Size.Y - 40, 300, 50, OnClickLand);
            landbutton.SetName("LAND");
            shipButtons.Add(landbutton);
            MenuButton blastoffbutton = new MenuButton((int)Globals.screenManager.App.Size.X - 170, (int)Globals.screenManager.App.Size.Y - 40, 300, 50, OnClickBlastoff);
            blastoffbutton.SetName("BLAST OFF");
            shipButtons.Add(blastoffbutton);

            boardbutton = new MenuButton((int)Globals.screenManager.App.Size.X / 2, (int)Globals.screenManager.App.Size.Y - 40, 500, 45, OnClickBoard);
            boardbutton.SetName("BOARD SHIP");
            // Only enabled while the player stands close to the ship; `UpdateInput` toggles it
            // each frame.
            boardbutton.active = false;

            // camera position
            // ooph
            camera.SetPosition(-(int)Globals.player.GetPosition.X, -(int)Globals.player.GetPosition.Y, -(Globals.TILESIZE * 48));
            camera.MoveTransition(-(int)Globals.player.GetPosition.X, -(int)Globals.player.GetPosition.Y, -(Globals.TILESIZE * 32));

            CheckBountyNPCs();
        }

        /// <summary>
        /// Reconciles the planet's NPCs with the player's job list. The first loop runs backwards
        /// so `RemoveAt` doesn't skip the entry after a removed one. It drops bounties whose job is
        /// on the run and closes and removes every buddy. The second loop adds each remaining
        /// active bounty that belongs to this planet and isn't already present.
        /// </summary>
        private void CheckBountyNPCs()
        {
            // just spawned. 
            // search for existing bounty.
            // if has bounty, don't spawn it
            // if doesn't have bounty, spawn it.

            for (int i = planet.GetEntities.Count - 1; i >= 0; i--)
            {
                if (planet.GetEntities[i].GetType() == typeof(NPC_Bounty))
                {
                    bool onTheRun = ((NPC_Bounty)planet.GetEntities[i]).GetOwnerJob.IsOnTheRun;

                    // on the run? despawn.
                    if (onTheRun)
                    {
                        planet.GetEntities.RemoveAt(i);
                    }
                }
                else if (planet.GetEntities[i].GetType() == typeof(NPC_Buddy))
                {
                    // remove this planet's buddy...
                    ((NPC_Buddy)planet.GetEntities[i]).HelpRequestDone();
                    planet.GetEntities.RemoveAt(i);
                }
            }


            for (int i = 0; i < Globals.player.GetActiveBounties.Count; i++)
            {
                // spawn new only if not on run
                if (!Globals.player.GetActiveBounties[i].IsOnTheRun)
                {
                    // The `Contains` check keeps a bounty that survived the first loop from being
                    // added a second time.
                    if (Globals.player.GetActiveBounties[i].GetNPCBounty.GetPlanet == planet && !planet.GetEntities.Contains(Globals.player.GetActiveBounties[i].GetNPCBounty))
                    {
                        // spawn it randomly in own region
                        Cardinal9 c9 = Globals.player.GetActiveBounties[i].GetNPCBounty.GetRegion;
                        // A random tile from the bounty's own region is picked, so revisits place
                        // it somewhere new within the same area.
                        int index = Helpers.RandInt(0, planet.GetTilesRegion(c9).Length);
                        var tilepos = planet.GetTilesRegion(c9)[index];
                        Globals.player.GetActiveBounties[i].GetNPCBounty.SetPosition(tilepos);
                        planet.AddEntity(Globals.player.GetActiveBounties[i].GetNPCBounty);
                        Console.WriteLine("SPAWNED BOUNTY AT PLANET: {0} at {1} ({2}, {3})", planet.GetName, c9, tilepos.X, tilepos.Y);
                    }
                }
            }
        }

        // button
        private void OnClickBoard(object sender, System.EventArgs e)
        {
            // Boarding is ignored while the ship is in the air.
            if (!Globals.ship.GetIsLanded) return;

            Globals.player.SetCombatMode(false);
            Globals.player.SetCarryButton(false);
            Globals.player.SetCombatButton(false);

            // The player is hidden and bound to the ship. While bound, `UpdateCollision` is
            // skipped and the board button stays disabled.
            Globals.player.SetVisible(false);
            Globals.player.Bind(Globals.ship);
            for (int i = 0; i < shipButtons.Count; i++)
            {
                shipButtons[i].active = true;
            }

            camera.MoveTransition(-(int)Globals.player.GetPosition.X, -(int)Globals.player.GetPosition.Y, -(Globals.TILESIZE * 32));
            AudioManager.PlaySound("ignition");

            // Six puffs spread to random points within ±128 px (32 * 4) of the player.
            for (int i = 0; i < 6; i++)
            {
                ParticleManager.AddGenericParticle("npc",
                    Helpers.RandInt(400, 700),
                    Color.White,
                    Color.White,
                    Globals.TILESIZE * 2,
                    1,
                    0f,
                    0f,
                    Globals.player.GetPosition.X,
                    Globals.player.GetPosition.Y,
                    1f,
                    Globals.player.GetPosition.X + Helpers.RandFloat(-(Globals.TILESIZE * 4), Globals.TILESIZE * 4),
                    Globals.player.GetPosition.Y + Helpers.RandFloat(-(Globals.TILESIZE * 4), Globals.TILESIZE * 4),
                    1f);
            }
        }

        private void OnClickLand(object sender, System.EventArgs e)
        {
            // if ship is in valid tile, land
            if (!PathFinder.IsValid(Globals.ship.GetTile)) return;
            if (!planet.GetTiles[Globals.ship.GetTile.X, Globals.ship.GetTile.Y].Passable) return;

            Globals.ship.OnLand();

            for (int i = 0; i < shipButtons.Count; i++)
            {
                shipButtons[i].active = false;
            }

            // Zooms in to Z = -512 (32 * 16), the on-foot view.
            camera.MoveTransition(-(int)Globals.player.GetPosition.X, -(int)Globals.player.GetPosition.Y, -(Globals.TILESIZE * 16));
            AudioManager.PlaySound("land");

            // combat check whee
            int bounties = 0;
            int unwanted = 0;
            for (int i = 0; i < planet.GetEntities.Count; i++)
            {
                if (planet.GetEntities[i].GetType() == typeof(NPC_Bounty))
                {
                    if (((NPC_Bounty)planet.GetEntities[i]).IsHostile)
                    {
                        bounties++;
                    }
                    else
                    {
                        if (((NPC_Bounty)planet.GetEntities[i]).IsDiscovered)
                        {
                            unwanted++;
                        }
                    }
                }
            }
            
            // bounty cue...
            if (bounties > 0) 
            {
                Globals.player.SetCombatMode(true);
                // Returning here keeps the combat button off when full combat mode has already
                // started.
                return;
            }

            // kill bounty cue
            if (unwanted > 0)
            {
                Globals.player.SetCombatButton(true);
            }

            // there are no baddies here.

        }

        /// <summary>
        /// Player and ship leave the planet's entity list. The ship is placed at the planet's
        /// position in universe space and stops hovering. The universe screen then zooms out before
        /// this scene exits.
        /// </summary>
        private void OnClickBlastoff(object sender, System.EventArgs e)
        {
            AudioManager.PlaySound("blastoff");

            // remove player and ship
            planet.GetEntities.Remove(Globals.player);
            planet.GetEntities.Remove(Globals.ship);
            Globals.ship.SetVelocity(new Vector2f(0, 0));
            Globals.ship.SetPositionAbsolute(planet.GetPosition);
            Globals.ship.SetCanHover(false);

            // uni screen
            // ==========
            Globals.universescape.DoZoomOut();
            ExitScreen();

            // how long to clear out trails
            Globals.ship.ClearTrails();
            // The universe screen gets the same 200 ms trail-wiping window that this scene uses on
            // entry.
            Globals.universescape.clearTrailTimer = 200;

            // stop sounds from bounties on Burner Phone
            for (int i = 0; i < Globals.player.GetActiveBounties.Count; i++)
            {
                Globals.player.GetActiveBounties[i].GetNPCBounty.StopBurnerPhone();
            }

            // Enemy and buddy ships are spawned only after the universe screen has been told to
            // zoom out.
            LaunchBountyShip();
            Globals.universescape.StartPlanetAudio();
            

        }

        /// <summary>
        /// For each bounty flagged to flee, an enemy ship spawns 768 px (32 * 24) from the planet
        /// on the line toward the warp gate. For example, with the planet at (0, 0) and the gate
        /// straight to the right, the angle is 0 and the ship appears at (768, 0). The planet-side
        /// NPC is only marked for deletion, so the forward loop's indexes stay valid; `Update`
        /// removes it later.
        /// </summary>
        private void LaunchBountyShip()
        {
            bool spawnSucceeds = false;   // only spawn buddy if other baddies have spawned
            for (int i = 0; i < planet.GetEntities.Count; i++)
            {
                if (planet.GetEntities[i].GetType() == typeof(NPC_Bounty))
                {
                    NPC_Bounty bounty = (NPC_Bounty)planet.GetEntities[i];
                    if (!bounty.ShouldSpawnBountyShip) continue;

                    Vector2f origin = bounty.GetPlanet.GetPosition;
                    Vector2f destin = Globals.universescape.GetWarpGatePosition;

                    // just fire towards the warp gate
                    float radians = Helpers.GetVectorAngle(origin, destin);
                    Vector2f target = new Vector2f();
                    target.X = origin.X + (float)Math.Cos(radians) * (Globals.TILESIZE * 24);
                    target.Y = origin.Y + (float)Math.Sin(radians) * (Globals.TILESIZE * 24);

                    NPC_Ship_Baddie shipBaddie = new NPC_Ship_Baddie(bounty.GetOwnerJob);
                    // Links the enemy ship to the first buddy on the planet. If the planet has no
                    // buddy, `Find` yields null.
                    shipBaddie.ownerNPCBuddy = (NPC_Buddy)planet.GetEntities.Find(ent => ent.GetType() == typeof(NPC_Buddy));
                    shipBaddie.SetPositionAbsolute(target);
                    Globals.universescape.GetEntityList.Add(shipBaddie);
                    spawnSucceeds = true;

                    // remove owner planet npc
                    planet.GetEntities[i].markForDeletion = true;
                }
            }

            // spawn a buddy if planet has one and got baddie spawn
            int buddyCount = CountAndRemoveBuddies();
            if (spawnSucceeds && buddyCount > 0)
            {
                for (int i = 0; i < buddyCount; i++)
                {
                    NPC_Ship_Buddy shipBuddy = new NPC_Ship_Buddy();
                    // Each buddy ship appears at a random point within ±1024 px (32 * 32) of the
                    // universe origin, not near the planet.
                    shipBuddy.SetPositionAbsolute(new Vector2f(
                        Helpers.RandInt(-(Globals.TILESIZE * 32), Globals.TILESIZE * 32),
                        Helpers.RandInt(-(Globals.TILESIZE * 32), Globals.TILESIZE * 32)));
                    Globals.universescape.GetEntityList.Add(shipBuddy);
                }
            }
        }

        /// <summary>
        /// Closes each buddy's help request, marks the buddy for deletion, and returns how many
        /// there were.
        /// </summary>
        private int CountAndRemoveBuddies()
        {
            int found = 0;

            for (int i = 0; i < planet.GetEntities.Count; i++)
            {
                if (planet.GetEntities[i].GetType() == typeof(NPC_Buddy))
                {
                    ((NPC_Buddy)planet.GetEntities[i]).HelpRequestDone();
                    found++;
                    planet.GetEntities[i].markForDeletion = true;
                }
            }

            return found;
        }

        /// <summary>
        /// The `planet` parameter shadows the field, so everything here acts on the planet passed
        /// in. The ship starts at the centre tile, for example (50, 50) on a 100 × 100 map.
        /// </summary>
        public void EnterPlanet(Planet planet)
        {
            Globals.player.SetCurrentPlanet(planet);
            Globals.ship.SetPosition(new Vector2i(planet.GetTiles.GetLength(0) / 2, planet.GetTiles.GetLength(1) / 2));
            Globals.ship.SetVelocity(new Vector2f(0, 0));
            Globals.ship.SetCanHover(true);
            planet.GetEntities.Add(Globals.player);
            planet.GetEntities.Add(Globals.ship);
            Globals.ship.ClearTrails();

            // now spawn random ppl...
            int randomPopMax = 16;
            int parkedShips = 0;
            for (int i = 0; i < planet.GetEntities.Count; i++)
            {
                if (planet.GetEntities[i].GetType() == typeof(ParkedShip)) parkedShips++;
            }
            if (parkedShips < randomPopMax)
            {
                int spawn = randomPopMax - parkedShips;
                for (int i = 0; i < spawn; i++)
                {
                    int index = Helpers.RandInt(0, planet.GetPassableTiles.Length);
                    var ship = new ParkedShip();
                    ship.SetPosition(new Vector2i(planet.GetPassableTiles[index].X, planet.GetPassableTiles[index].Y));
                    planet.AddEntity(ship);
                }
            }
        }

        // this is supposed to find a free tile to spawn the ship instead of just brute forcing it
        private Vector2i GetFreeTile()
        {
            Vector2i origin = new Vector2i(planet.GetTiles.GetLength(0) / 2, planet.GetTiles.GetLength(1) / 2);

            for (int x = -4; x < 4; x++)
            {
                for (int y = -4; y < 4; y++)
                {
                    planet.GetTiles[origin.X + x, origin.Y + y].SetPassable(true);
                }
            }

            return new Vector2i(planet.GetTiles.GetLength(0) / 2, planet.GetTiles.GetLength(1) / 2);
        }

        public override void Update(int elapsedTime)
        {
            // Follows the player with camera shake added and a 64 px (32 * 2) Y offset. Z is kept,
            // so zoom transitions continue.
            camera.SetPosition(-(int)Globals.player.GetPosition.X + camera.GetShakeVector.X, -(int)Globals.player.GetPosition.Y + Globals.TILESIZE*2 + camera.GetShakeVector.Y, (int)camera.Position.Z);
            // Runs backwards so removing a marked entity doesn't skip the next one. Marked
            // entities are culled one frame after being marked and don't update in that frame.
            for (int i = planet.GetEntities.Count - 1; i >= 0; i--)
            {
                if (planet.GetEntities[i].markForDeletion)
                {
                    planet.GetEntities.RemoveAt(i);
                }
                else
                {
                    planet.GetEntities[i].Update(elapsedTime);
                }
            }

            UpdateCollision(elapsedTime);

            // buddy pathfinding
            for (int i = 0; i < Globals.buddies.Count; i++)
            {
                Globals.buddies[i].UpdateTimers(elapsedTime);
            }

            base.Update(elapsedTime);
        }

        private void UpdateCollision(int elapsedTime)
        {
            // No bullet damage while the player rides in the ship.
            if (Globals.player.BindMaster != null) return;
            collisionTimer -= elapsedTime;
            if (collisionTimer > 0) return;
            // Bullet hits are checked at most once per 100 ms. Each bullet within 32 px of the
            // player deals 1 damage and is marked for deletion.
            collisionTimer = 100;

            // health
            for (int i = planet.GetEntities.Count - 1; i >= 0; i--)
            {
                if (planet.GetEntities[i].GetType() == typeof(Bullet))
                {
                    // check collision
                    if (Helpers.GetDistance2D(planet.GetEntities[i].GetPosition, Globals.player.GetPosition) <= Globals.TILESIZE)
                    {
                        Globals.player.TakeDamage(1);
                        planet.GetEntities[i].markForDeletion = true;
                    }
                }
            }
        }

        public override void UpdateInput(int elapsedTime)
        {
            // debug spawn
            if (!Screenmanager.IsTopScreen(this)) return;
            // Shift+Space reveals every bounty on the planet and logs bounty and player tile
            // positions.
            if (InputManager.PressKey(Keyboard.Key.Space) && InputManager.HoldKey(Keyboard.Key.LShift))
            {
                for (int i = 0; i < planet.GetEntities.Count; i++)
                {
                    if (planet.GetEntities[i].GetType() == typeof(NPC_Bounty))
                    {
                        ((NPC_Bounty)planet.GetEntities[i]).SetDiscovered();
                        Console.WriteLine("BOUNTY AT: {0}, {1}", planet.GetEntities[i].GetTile.X, planet.GetEntities[i].GetTile.Y);
                    }
                }
                Console.WriteLine("PLAYER AT: {0}, {1}", Globals.player.GetTile.X, Globals.player.GetTile.Y);
            }

            // bleh
            for (int i = 0; i < shipButtons.Count; i++)
            {
                shipButtons[i].UpdateInput(elapsedTime);
            }

            // The board button only works while the player is on foot within 64 px of the ship.
            // Otherwise it is disabled so it can't be clicked.
            if (Globals.player.BindMaster == null && Helpers.GetDistance2D(Globals.player.GetPosition, Globals.ship.GetPosition) <= Globals.TILESIZE*2)
            {
                boardbutton.active = true;
                boardbutton.UpdateInput(elapsedTime);
            }
            else
            {
                boardbutton.active = false;
            }


            // uuuh
            camera.Update(elapsedTime);

            // hover entity. too lazy to put this inside the hoverable component (which is freaking broken)
            int hoverTileX = oglMousePos[0] / Globals.TILESIZE;
            int hoverTileY = oglMousePos[1] / Globals.TILESIZE;
            float currentDistance = int.MaxValue;
            for (int i = 0; i < planet.GetEntities.Count; i++)
            {
                if (!planet.GetEntities[i].Hoverable) continue;

                float distance = Helpers.GetDistance2D((int)planet.GetEntities[i].GetPosition.X, (int)planet.GetEntities[i].GetPosition.Y, hoverTileX * Globals.TILESIZE, hoverTileY * Globals.TILESIZE);
                if (distance <= Globals.TILESIZE
                    && distance < currentDistance)
                {
                    currentDistance = distance;
                }
                
            }

            ParticleManager.Update(elapsedTime);

            // pause
            if (InputManager.PressKey(Keyboard.Key.Escape))
            {
                // A second Escape press doesn't stack another pause screen.
                if (Screenmanager.GetScreenInStack("PauseScreen")) return;
                PauseScreen s = new PauseScreen("EXPAT", "Press R to restart.\nPress Q to quit.");
                Screenmanager.AddScreen(s);
            }
        }

        public override void Draw2D(int elapsedTime)
        {
            for (int i = 0; i < planet.GetEntities.Count; i++)
            {
                planet.GetEntities[i].Draw2D(elapsedTime);
            }

            for (int i = 0; i < shipButtons.Count; i++)
            {
                shipButtons[i].Draw();
            }

            boardbutton.Draw();
        }

        public override void Draw3D(int elapsedTime)
        {
            // clear that noiz
            if (clearTrailTimer > 0)
            {
                clearTrailTimer -= elapsedTime;
                Globals.ship.ClearTrails();
            }

            ParticleManager.Draw();

            // `glRotatef` takes degrees, so the camera's X angle is tilted back by 100 degrees
            // before the yaw and roll rotations. The translation comes last, so it happens in the
            // rotated frame.
            Gl.glRotatef(camera.Angle.X - 100, 1, 0, 0);
            Gl.glRotatef(camera.Angle.Y, 0, 1, 0);
            Gl.glRotatef(camera.Angle.Z, 0, 0, 1);
            Gl.glTranslatef(camera.Position.X, camera.Position.Y, camera.Position.Z);
            
            // The frustum is extracted after the camera transform, so culling uses this frame's
            // view.
            DrawManager.ExtractFrustum();

            for (int i = 0; i < planet.GetEntities.Count; i++)
            {
                planet.GetEntities[i].Draw3D(elapsedTime);
            }

            for (int x = 0; x < planet.GetTiles.GetLength(0); x++)
            {
                for (int y = 0; y < planet.GetTiles.GetLength(1); y++)
                {
                    planet.GetTiles[x, y].Draw(elapsedTime);
                }
            }

            DrawManager.batchManagerQuads.Draw();
            // Sampled after the tile quads are drawn and before the text and line batches.
            // `UpdateInput` reads it next frame.
            oglMousePos = DrawManager.GetOGLPos(InputManager.MousePosX, InputManager.MousePosY);
            DrawManager.batchManagerText.Draw();
            DrawManager.batchManagerLines.Draw();
            DrawManager.batchManagerLinesStipple.Draw();
        }
    }
}
