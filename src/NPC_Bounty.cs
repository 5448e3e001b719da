/*
 * Models a wanted NPC on a randomly chosen planet and region, with hitpoints scaled by the job's
 * difficulty and a looping positional ringtone. Update runs an escape state machine: idle
 * wandering; then escaping to the nearest reachable parked ship after the first hit; then warping
 * for WARP_TIME after hijacking it; then warpDone, which flags the NPC for deletion. After the
 * first hit a combat cycle fires bullet volleys at the player. The player spots the bounty within
 * SIGHTING_DISTANCE and damages it by punching within COMBAT_DISTANCE in combat mode. At zero HP
 * the bounty waits to be carried.
 */
using System;
using System.Collections.Generic;
using SFML.Window;
using SFML.Graphics;

namespace bounty1
{
    public class NPC_Bounty : NPC
    {
        /// <summary>
        /// Distance in world units at which the player spots the bounty; also the ringtone's
        /// full-volume radius.
        /// </summary>
        private const int SIGHTING_DISTANCE = 288;
        /// <summary>
        /// Punch range, and radius of the stippled ring drawn in combat mode.
        /// </summary>
        private const int COMBAT_DISTANCE = 160;
        /// <summary>
        /// Milliseconds between hijacking a ship and escaping for good.
        /// </summary>
        private const int WARP_TIME = 30000;
        /// <summary>
        /// Starting HP is lerped from MIN_HITPOINTS to MAX_HITPOINTS by the job's difficulty scale,
        /// then reduced by RandInt(0, VAR_HITPOINTS).
        /// </summary>
        private const int MIN_HITPOINTS = 10;
        private const int MAX_HITPOINTS = 40;
        private const int VAR_HITPOINTS = 5;
        private const float RUN_SPEED = 1.4f;

        Planet planet;
        Cardinal9 regionDir;
        int hitpoints;

        bool discovered = false;

        BountyJob ownerJob;

        /// <summary>
        /// idle wanders, escaping walks to a parked ship, warping counts WARP_TIME down while the
        /// bounty is in space, and warpDone removes the NPC.
        /// </summary>
        enum BountyMoveState
        {
            idle, //wander
            escaping,
            warping,
            warpDone

        }
        BountyMoveState bountyMoveState;


        /// <summary>
        /// Entered on the first hit and never left: running, then reloading, then firing a volley,
        /// then back to running.
        /// </summary>
        enum CombatState
        {
            idle,
            running,
            reloading,
            firing
        }
        CombatState combatState;
        /// <summary>
        /// Millisecond countdown shared by the combat cycle and the warp timer; a warping bounty
        /// returns before HandleCombat runs, so the two uses never overlap.
        /// </summary>
        int stateTimer;

        /// <summary>
        /// Shots left in the current volley, reset to 3 each time firing starts.
        /// </summary>
        int volleyCount = 3;

        /// <summary>
        /// Ship chosen by MoveToParkedShip; arriving within one tile of it triggers the hijack.
        /// </summary>
        ParkedShip targetShip;

        /// <summary>
        /// Starts at zero, so the first idle update already picks a wander spot.
        /// </summary>
        int idleTimer;

        SFML.Audio.Sound ringtone;
        
        public Planet GetPlanet
        {
            get
            {
                return planet;
            }
        }
        public Cardinal9 GetRegion
        {
            get
            {
                return regionDir;
            }
        }

        public BountyJob GetOwnerJob
        {
            get
            {
                return ownerJob;
            }
        }
        /// <summary>
        /// True from the first hit until HP reaches zero, since combatState never returns to idle.
        /// </summary>
        public bool IsHostile
        {
            get
            {
                return combatState != CombatState.idle && hitpoints > 0;
            }
        }
        public bool IsDiscovered
        {
            get
            {
                return discovered && hitpoints > 0;
            }
        }
        public int GetHitpoints
        {
            get
            {
                return hitpoints;
            }
        }
        public bool ShouldSpawnBountyShip
        {
            get
            {
                return bountyMoveState == BountyMoveState.warping || bountyMoveState == BountyMoveState.escaping;
            }
        }

        /// <summary>
        /// Any state past idle counts, including warpDone after the escape.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                return bountyMoveState == BountyMoveState.escaping || bountyMoveState == BountyMoveState.warpDone || bountyMoveState == BountyMoveState.warping;
            }
        }
        /// <summary>
        /// Draw3D skips rendering in both of these states.
        /// </summary>
        public bool IsInShip //for visibility
        {
            get
            {
                return bountyMoveState == BountyMoveState.warping || bountyMoveState == BountyMoveState.warpDone;
            }
        }
        public NPC_Bounty(BountyJob owner)
        {
            ownerJob = owner;
            planet = ChooseLocation(out regionDir);
            // Example: a difficulty scale of 0.5 gives 25 before the random subtraction; the cast
            // drops any fraction.
            hitpoints = (int)Helpers.Lerp(MIN_HITPOINTS, MAX_HITPOINTS, owner.GetDifficultyScale); //based on bounty demand, for difficulty
            hitpoints -= Helpers.RandInt(0, VAR_HITPOINTS); //slight variation to above.
            discovered = false;
            moveSpeed = 1f;
            string[] soundnames = new[] { "ringtone_song_a", "ringtone_song_b" };
            // If AudioManager returns null, a new empty Sound is used so later calls on ringtone
            // still have an object.
            ringtone = AudioManager.GetSound(soundnames[Helpers.RandInt(0, soundnames.Length)]) ?? new SFML.Audio.Sound();
            ringtone.Loop = true;
            ringtone.RelativeToListener = false;
            ringtone.Volume = Globals.optionsData.soundVolume;
            // With MinDistance equal to SIGHTING_DISTANCE the phone plays at full volume within
            // 288 units, and the low attenuation makes it fade slowly beyond that.
            ringtone.Attenuation = 2; //low value for longer range
            ringtone.MinDistance = SIGHTING_DISTANCE;

        }
      
        public void ActivateBurnerPhone()
        {
            ringtone.Play();
        }
        /// <summary>
        /// Skips the call when the ringtone is already stopped.
        /// </summary>
        public void StopBurnerPhone()
        {
            if (ringtone.Status == SFML.Audio.SoundStatus.Stopped)
            {
                return;
            }

            ringtone.Stop();
        }
        /// <summary>
        /// Only entities whose exact runtime type is Planet are candidates, because of the GetType
        /// comparison. The method sets the planet field as well as returning it. The region is
        /// Cardinal9 cast from RandInt(0, 9).
        /// </summary>
        Planet ChooseLocation(out Cardinal9 _region)
        {
            //find planets
            List<BaseEntity> planets = new List<BaseEntity>();
            for (int i = 0; i < Globals.universescape.GetEntities.Length; i++)
            {
                if (Globals.universescape.GetEntities[i].GetType() == typeof(Planet))
                {
                    planets.Add(Globals.universescape.GetEntities[i]);
                }
            }

            int planetIndex = Helpers.RandInt(0, planets.Count);
            planet = (Planet)planets[planetIndex];

            _region = (Cardinal9)Helpers.RandInt(0, 9);

            return (Planet)planets[planetIndex];
        }
        /// <summary>
        /// Example after the first hit: 800 ms running, 700 ms reloading with its sound, then one
        /// shot every 200 ms aimed at the player's position at that moment. After three shots it
        /// spends 300 ms running and reloads again, so each later cycle takes about 1.6 seconds.
        /// </summary>
        void HandleCombat(int elapsedTime)
        {
            stateTimer -= elapsedTime;

            if (combatState == CombatState.running)
            {
                if (stateTimer <= 0)
                {
                    stateTimer = 700;
                    AudioManager.PlaySound("reload");
                    combatState = CombatState.reloading;
                }
            }
            else if (combatState == CombatState.reloading)
            {
                if (stateTimer <= 0)
                {
                    stateTimer = 200;
                    combatState = CombatState.firing;
                    volleyCount = 3;
                }
            }
            else if (combatState == CombatState.firing)
            {
                if (stateTimer <= 0)
                {
                    AudioManager.PlaySound("gun");
                    stateTimer = 200;

                    //> fire
                    Bullet b = new Bullet(this.position, Globals.player.GetPosition);
                    // The bullet becomes an entity of the bounty's own planet.
                    planet.AddEntity(b);

                    volleyCount--;
                }

                if (volleyCount <= 0)
                {
                    stateTimer = 300;
                    combatState = CombatState.running; //(in a follow-up burst tactic)
                }
            }
        }
        /// <summary>
        /// Picks the exact-type ParkedShip with the lowest path cost from the bounty's tile on the
        /// PathFinder grid. A cost of 0 is skipped. FindPathCost returns 0 both when the bounty
        /// already stands on the ship's tile and when no path exists, so unreachable ships are
        /// never chosen. On success it starts the walk, switches to escaping and records
        /// targetShip; otherwise it logs and returns false.
        /// </summary>
        bool MoveToParkedShip()
        {

            int closestDist = int.MaxValue;
            int closestIndex = -1;
            for (int i = 0; i < planet.GetEntities.Count; i++)
            {
                if (planet.GetEntities[i].GetType() == typeof(ParkedShip))
                {
                    int dist = PathFinder.FindPathCost(GetTile.X, GetTile.Y, planet.GetEntities[i].GetTile.X, planet.GetEntities[i].GetTile.Y, false);

                    if (dist < closestDist)
                    {
                        if (dist > 0) //avoid case where it's already onSpot (dist is zero)
                        {
                            closestDist = dist;
                            closestIndex = i;
                        }

                    }
                }
            }

            if (closestIndex >= 0)
            {

                MoveToTile(planet.GetEntities[closestIndex].GetTile.X, planet.GetEntities[closestIndex].GetTile.Y);
                bountyMoveState = BountyMoveState.escaping;
                targetShip = (ParkedShip)planet.GetEntities[closestIndex];
                return true;
            }
            else
            {
                Helpers.WriteLog("ERROR: Bounty NPC can't find a parked ship to wander to.");
                return false;
            }

        }
        public override void Update(int elapsedTime)
        {
            //>burner phone effects
            ringtone.Position = new SFML.Audio.Vector3f(position.X, position.Y, 1);
            // The ringtone resumes only from Paused, so once stopped by a hijack, a defeat or
            // StopBurnerPhone it stays silent; while BindMaster is set, a playing ringtone is
            // paused.
            if (Globals.player.BindMaster == null) //not in tutorial, where it's distracting
            {
                if (ringtone.Status == SFML.Audio.SoundStatus.Paused)
                {
                    ringtone.Play();
                }
            }
            else
            {
                if (ringtone.Status == SFML.Audio.SoundStatus.Playing)
                {
                    ringtone.Pause();
                }
            }

            // The bounty has already left in a ship, so it is only flagged for deletion.
            if (bountyMoveState == BountyMoveState.warpDone) //when bounty's not in a ship
            {
                markForDeletion = true;
                return;
            }

            if (bountyMoveState == BountyMoveState.warping)
            {
                // Counts down the WARP_TIME set at the hijack; the escape message is sent once,
                // because the state then becomes warpDone.
                stateTimer -= elapsedTime;
                if (stateTimer <= 0)
                {
                    bountyMoveState = BountyMoveState.warpDone;

                    //> tell player it's escaped
                    Globals.player.GetMessenger.AddTextMessage("BOUNTY STATION", $"{ownerJob.GetName} escaped into the warp gate. Tough break, bounty hunter.", null, 0);
                }
                return; //skip the updateAI
            }


            // Once the job is ready to be claimed, the AI and pathing below are skipped.
            if (ownerJob.GetReadyToBeClaimed) //on the way back there
            {
                return;
            }



            // A defeated bounty shows the carry prompt only while the player is within 128 units,
            // and UpdatePathing is not called.
            if (hitpoints <= 0)
            {
                float distToPlayer = Helpers.GetDistance2D(position, Globals.player.GetPosition);
                if (distToPlayer <= 128f)
                {
                    Globals.player.SetCarryButton(true);
                    Globals.player.SetCarryTarget(this);
                }
                else
                {
                    Globals.player.SetCarryButton(false);
                }

                return;
            }



            //--Check if there's beef
            HandleCombat(elapsedTime);
            //>idle while there's no discord
            {
                // The idle timer runs only in the idle state, so a wander spot is chosen at most
                // every 2000 ms and only after the previous walk has ended.
                if (bountyMoveState == BountyMoveState.idle)
                {
                    idleTimer -= elapsedTime;
                }
               
                if (locomotionState == LocomotionState.idle && bountyMoveState == BountyMoveState.idle)
                {
                    if (idleTimer <= 0f)
                    {
                        idleTimer = 2000;
                        // idleTimer is reset before the checks below, so a rejected spot still
                        // makes the next attempt wait another 2000 ms.
                        SFML.Window.Vector2i wanderTile = GetWanderSpot(); 

                        //go for the classic psychotic innocent wander
                        if (!PathFinder.IsValid(wanderTile))
                        {
                            return;
                        }

                        //prevent undesired walking in solid structures
                        if (!PathFinder.tiles[wanderTile.X, wanderTile.Y].Passable)
                        {
                            return;
                        }


                        //sanity check: don't try to "move" to a place where there is no path (otherwise he'll teleport)
                        if (PathFinder.FindPathCost(GetTile.X, GetTile.Y, wanderTile.X, wanderTile.Y, false) <= 0)
                        {
                            return;
                        }

                        //begin the pathing and turnupdating
                        MoveToTile(wanderTile.X, wanderTile.Y);
                    }
                }
            }

            //if it has completed its movement and is escaping
            if (bountyMoveState == BountyMoveState.escaping && locomotionState == LocomotionState.idle )
            {
                // Reached when a walk ends while escaping. Within one tile of the target ship the
                // bounty hijacks it, which starts the WARP_TIME countdown, turns off the player's
                // combat mode and stops the phone.
                if (targetShip != null && hitpoints > 0) //if you have a ship and there is one available, then blast off from within the planet
                {
                    if(Helpers.GetDistance2D(targetShip.GetPosition, GetPosition) <= Globals.TILESIZE) //arrived at ship
                    {
                        bountyMoveState = BountyMoveState.warping;
                        stateTimer = WARP_TIME;
                        Globals.player.SetCombatMode(false);

                        targetShip.BlastOff();

                        string message = $"{ownerJob.GetName} ({ownerJob.GetNPCBounty.GetHitpoints} HP) hijacked a ship. Continue pursuit in outer space!";
                        Globals.player.GetMessenger.AddTextMessage("BOUNTY STATION", message, null, 0);

                        //stop the burner phone
                        if (ringtone.Status == SFML.Audio.SoundStatus.Paused || ringtone.Status == SFML.Audio.SoundStatus.Playing)
                        {
                            ringtone.Stop();
                        }
                        return;
                    }
                }
                // If the bounty is not yet at a ship, it re-targets the nearest reachable one each
                // time a walk ends. If none is reachable, it walks to a random tile of its region
                // and tries again when that walk ends.
                if (!MoveToParkedShip()) //using MoveToParked instead of something like MoveToInterestPoint
                {
                    //wander around instead
                    SFML.Window.Vector2i target = GetRandomWander();
                    MoveToTile(target.X, target.Y);
                }
            }


            // The else branch runs for a discovered bounty, and also for an undiscovered one while
            // BindMaster is set.
            if (!discovered && Globals.player.BindMaster == null) //don't interrupt the tutorial
            {
                //--if NOT aware of player
                float distToPlayer = Helpers.GetDistance2D(position, Globals.player.GetPosition);
                if (distToPlayer <= SIGHTING_DISTANCE)
                {
                    SetDiscovered();
                }
            }
            else //if aware of player
            {
                if (Globals.player.GetCombatMode == true && hitpoints > 0)
                {
                    //--if player is in hit range
                    const int HIT_DISTANCE = COMBAT_DISTANCE;
                    float distToPlayer = Helpers.GetDistance2D(position, Globals.player.GetPosition);
                    // Each successful AttemptPunch within COMBAT_DISTANCE removes exactly one
                    // hitpoint.
                    if (distToPlayer <= HIT_DISTANCE)
                    {
                        //if player punched
                        if (Globals.player.AttemptPunch())
                        {
                            //take damage
                            TakeDamage();
                        }
                    }

                }
            }

            // Called last, after any MoveToTile earlier in this update has set a new destination.
            UpdatePathing(elapsedTime);
        }
        /// <summary>
        /// Plays the spotted sound, shows the HUD notice and enables the combat button. The contact
        /// hint is sent only while Globals.didContactTutorial is false, and only for bounties with
        /// more than 10 HP.
        /// </summary>
        public void SetDiscovered()
        {
            discovered = true;
            AudioManager.PlaySound("turntabletiny");
            Globals.player.GetHud.SetInfoText("BOUNTY SPOTTED");
            Globals.player.SetCombatButton(true);

            //NOTE: for tutorial: combat trigger hint
            const int MIN_COMBAT_HP = 10;
            if (hitpoints > MIN_COMBAT_HP && Globals.didContactTutorial == false)
            {
                Globals.didContactTutorial = true;
                Globals.player.GetMessenger.AddTextMessage("BOUNTY STATION", "To get backup assistance, open your phone and call a CONTACT.", null, 0);
            }
        }
        /// <summary>
        /// HP drops before the checks, so a single hit can both start the combat cycle and defeat a
        /// bounty with 1 HP. The first hit sets speed 1.4, schedules the reload 800 ms later, sends
        /// the bounty toward a ship, quarters the ringtone volume and marks the job as on the run.
        /// </summary>
        public void TakeDamage()
        {
            hitpoints--;

            //if first hit, run away!
            if (combatState == CombatState.idle)
            {
                combatState = CombatState.running;
                moveSpeed = RUN_SPEED;
                stateTimer = 800;
                MoveToParkedShip(); //fall back to ship spot

                //reduce burner phone volume
                ringtone.Volume = ringtone.Volume / 4;
                ownerJob.IsOnTheRun = true;

            }

            // At zero HP combat mode ends, the camera shakes harder, the carry prompt appears,
            // eight particles burst within 64 units and the phone stops.
            if (hitpoints <= 0)
            {
                Globals.player.SetCombatMode(false); //case where you drew your sword from far
                Globals.planetscape.GetCamera.DoShake(200, 96);
                Globals.player.SetCarryButton(true);
                AudioManager.PlaySound("punch2");
                for (int i = 0; i < 8; i++)
                {
                    ParticleManager.AddGenericParticle("npc", Helpers.RandInt(300, 500), SFML.Graphics.Color.White, SFML.Graphics.Color.White, 64, 1, 0, 0, position.X, position.Y, 1, position.X + Helpers.RandFloat(-64, 64), position.Y + Helpers.RandFloat(-64, 64), 1);
                }

                if (ringtone.Status == SFML.Audio.SoundStatus.Paused || ringtone.Status == SFML.Audio.SoundStatus.Playing)
                {
                    ringtone.Stop();
                }

                return;
            }
            else
            {
                AudioManager.PlaySound("punch");
                Globals.planetscape.GetCamera.DoShake(150, 16);
            }
        }
        /// <summary>
        /// Random values above 30 pick a random region tile, so about 30 percent of calls aim for a
        /// building. Only exact-type Building entities whose tile lies in the bounty's region
        /// count; if there are none, it falls back to a random region tile.
        /// </summary>
        Vector2i GetWanderSpot()
        {
            int chanceOfBuilding = 30;
            if (Helpers.RandInt(0, 100) > chanceOfBuilding)
            {
                return GetRandomWander();
            }
            else //wander to a building
            {
                List<BaseEntity> buildings = new List<BaseEntity>();
                for (int i = 0; i < planet.GetEntities.Count; i++)
                {
                    if (planet.GetEntities[i].GetType() == typeof(Building))
                    {
                        int x = planet.GetEntities[i].GetTile.X;
                        int y = planet.GetEntities[i].GetTile.Y;

                        if (planet.GetTiles[x, y].GetCardinalDir == GetRegion)
                        {

                            buildings.Add(planet.GetEntities[i]);
                        }
                    }
                }

                if (buildings.Count <= 0)
                {
                    return GetRandomWander();
                }

                int buildingIndex = Helpers.RandInt(0, buildings.Count);
                return buildings[buildingIndex].GetTile;

            }

        }
        /// <summary>
        /// Indexes the planet's tile list for regionDir, queried once for its length and once to
        /// read the chosen tile.
        /// </summary>
        Vector2i GetRandomWander()
        {
            int tileIndex = Helpers.RandInt(0, planet.GetTilesRegion(regionDir).Length);
            return planet.GetTilesRegion(regionDir)[tileIndex];
        }
        public void SetName(string _name)
        {
            name = _name;
        }

        /// <summary>
        /// Undiscovered bounties are drawn by the base class's Draw2D. Discovered ones are drawn as
        /// a pulsing red quad with an HP label, plus a ring of COMBAT_DISTANCE while the player is
        /// in combat mode.
        /// </summary>
        public override void Draw3D(int elapsedTime)
        {
            if (bountyMoveState == BountyMoveState.warping || bountyMoveState == BountyMoveState.warpDone)
            {
                return; //not rendered
            }

            if (!visible)
            {
                return;
            }

            if (!discovered)
            {
                base.Draw2D(elapsedTime);
                return;
            }


            //> HP label ---------------------------
            Color pulseColor = Helpers.Lerp(Color.Red, new Color(192, 0, 0), 0.5f + Helpers.Pulse(0.5f, 8));

            DrawManager.batchManagerText.AddString($"{hitpoints} HP", pulseColor, 3, position.X + 32, position.Y, 3, TextAlign.leftCenter);

            //> sprite (quad) ---------------------------
            DrawManager.batchManagerQuads.AddQuadSquare(position.X, position.Y, 3, 32, 32, pulseColor, "npc");

            //> target combat radius ---------------------------
            if (Globals.player.GetCombatMode)
            {
                DrawManager.DrawCircleStippleBatch(position.X, position.Y, 1, COMBAT_DISTANCE, 10, new Color(255, 128, 128));
            }


        }
    }
}
