/*
 * Drives the player character: keyboard walking with tile collision, an injury count that sets a
 * health state and a death countdown, combat and carry buttons for bounty targets, heartbeat
 * sounds, and the player's messenger and HUD. Each frame, Update moves the audio listener, updates
 * the messenger and HUD, and runs inherited pathing and binding. It then runs foot movement, the
 * punch cooldown, button input and the death timer. TakeDamage and HealDamage change the injury
 * list, re-evaluate the state and push both to the HUD. Combat starts from the APPREHEND button
 * through SetCombatMode, and AttemptPunch is gated by a cooldown.
 */
using System;
using System.Collections.Generic;
using SFML;
using SFML.Graphics;
using SFML.Window;
using SFML.Audio;

namespace bounty1
{
    public class Player : BaseMoveable
    {
        /// <summary>
        /// Walking speed in pixels per millisecond of elapsed time; at 0.1, a 16 ms frame moves 1.6
        /// pixels on each held axis.
        /// </summary>
        private const float SPEED = 0.1f;
		private const int DEFAULTCASH = 200;
		private const int PUNCH_RATE = 1000; //one punch per second
		private const int IMMINENT_DEATH_TIME = 120000; //120 seconds before death
		/// <summary>
		/// Injury counts at which EvaluateHealth moves to the next state; each is a lower bound,
		/// checked from the top down.
		/// </summary>
		private const int  HEALTH_THRESHOLD_INJURY = 3;
		private const int  HEALTH_THRESHOLD_CRITICAL = 5;
		private const int  HEALTH_THRESHOLD_IMMINENT = 7;
		private const int  HEALTH_THRESHOLD_DEAD = 19;
		/// <summary>
		/// Milliseconds taken off the death countdown for each hit received while death is
		/// imminent.
		/// </summary>
		private const int IMMINENT_DAMAGE_TIMEPENALTY = 10000;
		
		
        public int cash = DEFAULTCASH;

        public List<BountyJob> GetActiveBounties { get { return activeBounties; } }

		private Messenger messenger;
        public Messenger GetMessenger { get { return messenger; } }

		private Hud hud;
		public Hud GetHud { get { return hud; } }

        //Testing
        public int BountiesCompleted;
        private List<BountyJob> activeBounties;
        public List<String> DoneBounties;

        //Data
        private Planet currentPlanet;

        #region //Combat
        private bool combatMode;
        private Text apprehendText;
        private RectangleShape apprehendRectangle;
        int punchTimer = 0;
        private MenuButton combatButton;
        private MenuButton carryButton;
        private NPC_Bounty carryTarget;
        
        private Sound heartbeatSlow;
        private Sound heartbeatFast;

        List<String> injuries;
        public int GetInjuryCount { get { return injuries.Count; } }

        int imminentDeathTimer = IMMINENT_DEATH_TIME; //2 minutes
        /// <summary>
        /// Converts milliseconds to seconds with one decimal, so 110000 becomes 110.0.
        /// </summary>
        public String GetImminentDeathTimer { get { return ((float)imminentDeathTimer / 1000).ToString("####0.0"); } }

        public enum HealthState {good, injured, critical, deathImminent, dead};
        HealthState healthState;
        public HealthState GetHealthState { get { return healthState; } }
        #endregion

        public Player()
        {
            hoverable = false;
            hud = new Hud();
			messenger = new Messenger();
            activeBounties = new List<BountyJob>();

            apprehendText = new Text(string.Format("STAY INSIDE THE BOUNTY'S RED CIRCLE."), TextManager.GetFont(Fonts.Default), 24);
            apprehendText.Position = new Vector2f(Globals.screenManager.App.Size.X / 2, Globals.screenManager.App.Size.Y / 4);
            apprehendText.Color = new Color(255, 128, 128);
            // Centring the origin on the bounds makes Position place the text's middle. The
            // backdrop rectangle below is sized to the text and drawn 5 pixels lower.
            apprehendText.Origin = new Vector2f(apprehendText.GetLocalBounds().Width / 2.0f, apprehendText.GetLocalBounds().Height / 2.0f);

            apprehendRectangle = new RectangleShape(new Vector2f(apprehendText.GetGlobalBounds().Width, apprehendText.GetLocalBounds().Height));
            apprehendRectangle.FillColor = new Color(0, 0, 0, 128);
            apprehendRectangle.Origin = new Vector2f(apprehendRectangle.GetLocalBounds().Width / 2.0f, apprehendRectangle.GetLocalBounds().Height / 2.0f);
            apprehendRectangle.Position = apprehendText.Position + new Vector2f(0, 5);
            combatButton = new MenuButton((int)Globals.screenManager.App.Size.X / 2, (int)Globals.screenManager.App.Size.Y / 5, 250, 50, OnClickCombat);
            combatButton.SetName("APPREHEND");
            combatButton.active = false;


            carryButton = new MenuButton((int)Globals.screenManager.App.Size.X / 2, (int)Globals.screenManager.App.Size.Y / 3, 250, 50, OnClickCarry);
            carryButton.SetName("CARRY BOUNTY");
            carryButton.active = false;

            // Falls back to an empty Sound when the lookup yields null, so the Loop, Volume, Play
            // and Stop calls always have an object.
            heartbeatSlow = AudioManager.GetSound("heartbeat0") ?? new Sound();
            heartbeatSlow.Loop = true;
            heartbeatSlow.Volume = Globals.optionsData.soundVolume;
            heartbeatFast = AudioManager.GetSound("heartbeat1") ?? new Sound();
            heartbeatFast.Loop = true;
            heartbeatFast.Volume = Globals.optionsData.soundVolume;


            injuries = new List<String>();
            imminentDeathTimer = IMMINENT_DEATH_TIME;

            DoneBounties = new List<string>();
        }

        /// <summary>
        /// Removes the most recent injury, one per call. The list must not be empty, since
        /// RemoveAt(-1) throws.
        /// </summary>
        public void HealDamage(int value)
        {
            //Subtract injuries
            injuries.RemoveAt(injuries.Count - 1);
            healthState = EvaluateHealth();
            hud.UpdateHealth(injuries.ToArray(), healthState);
            
        }

        public void TakeDamage(int value)
		{
            //Immune?
            if (healthState == HealthState.dead)
            {
                // A dead player takes no further injuries, effects or timer penalties.
                return;
            }

            AudioManager.PlaySound("damage");
            if (Globals.planetscape != null)
            {
                Globals.planetscape.GetCamera.DoShake(300,48);
            }
			for (int ii=0;ii<4;++ii)
			{
			    ParticleManager.AddGenericParticle("npc",
					                                        Helpers.RandInt(200, 500),
					                                        Color.Yellow,
					                                        Color.Yellow,
					                                        32,
					                                        1,
					                                        0.0f,0.0f,
					                                        position.X, position.Y, 1,
															position.X + Helpers.RandFloat(-128, 128),
															position.Y + Helpers.RandFloat(-128, 128), 
															1);
			}

            // Each hit adds one generated injury name; the count decides the health state, not the
            // names.
            injuries.Add(Globals.nameGenerator.GenerateInjuryName());
            healthState = EvaluateHealth();
            hud.UpdateHealth(injuries.ToArray(), healthState);

            //Time bonus/penalty
            if (healthState == HealthState.deathImminent)
            {
                // Example: a seventh hit enters deathImminent and cuts the countdown from 120000
                // to 110000. Further hits keep cutting 10000 each, down to 0, and Update then
                // marks the player dead.
                imminentDeathTimer = System.Math.Max(0, imminentDeathTimer - IMMINENT_DAMAGE_TIMEPENALTY);
            }

		}

        private HealthState EvaluateHealth()
        {
            // Checked from the worst state down, so each count maps to the highest threshold
            // reached: 0–2 good, 3–4 injured, 5–6 critical, 7–18 imminent, 19 or more dead.
            if (injuries.Count >= HEALTH_THRESHOLD_DEAD)
            {
                return HealthState.dead;
            }
            else if (injuries.Count >= HEALTH_THRESHOLD_IMMINENT)
            {
                return HealthState.deathImminent;
            }
            else if (injuries.Count >= HEALTH_THRESHOLD_CRITICAL)
            {
                return HealthState.critical;
            }
            else if (injuries.Count >= HEALTH_THRESHOLD_INJURY)
            {
                return HealthState.injured;
            }

            return HealthState.good;
        }

        private void OnClickCarry(object sender, EventArgs e)
        {
            if (carryTarget == null) return;
            AudioManager.PlaySound("turntabletiny");
            // Carrying removes the bounty entity from the world and lets its job be claimed. The
            // carry button stays hidden until SetCarryButton shows it again.
            carryTarget.markForDeletion = true;
            carryTarget.GetOwnerJob.SetReadyToBeClaimed(true);
            carryButton.active = false;

            //Message
            string message = string.Format("You're carrying the bounty target ({0}). Return to the BOUNTY STATION.", carryTarget.GetOwnerJob.GetName);
            Globals.player.GetMessenger.AddTextMessage("BOUNTY STATION", message, null, 0.0f);
            
        }

        public void SetCarryTarget(NPC_Bounty target)
        {
            carryTarget = target;
        }

        private void OnClickCombat(object sender, EventArgs e)
        {
            // Entering combat hides the APPREHEND button and starts the slow heartbeat;
            // AttemptPunch later swaps it for the fast one.
            Globals.player.SetCombatMode(true);
            combatButton.active = false;
            heartbeatSlow.Play();
        }

        public void SetCombatButton(bool value)
        {
            combatButton.active = value;
        }

        public void SetCarryButton(bool value)
        {
            carryButton.active = value;
        }

        public bool AttemptPunch()
        {
            // Allows one punch per PUNCH_RATE milliseconds. The timer is set here and counted down
            // in Update, so true means a punch may land now.
            if (punchTimer <= 0)
            {
                punchTimer = PUNCH_RATE;

                if (heartbeatSlow.Status == SoundStatus.Playing)
                {
                    heartbeatSlow.Stop();
                }

                if (heartbeatFast.Status != SoundStatus.Playing)
                {
                    heartbeatFast.Play();
                }

                return true;
            }
            
            return false;
            
        }

        public bool GetCombatMode { get { return combatMode; } }
        public void SetCombatMode(bool value)
        {
            combatMode = value;
            // Leaving combat silences both heartbeat loops.
            if (value == false)
            {
                heartbeatSlow.Stop();
                heartbeatFast.Stop();
            }
        }

        public Planet GetCurrentPlanet { get { return currentPlanet; } }
        public void SetCurrentPlanet(Planet _planet)
        {
            currentPlanet = _planet;
        }

        public void AddBountyjob(BountyJob job)
        {
            // Duplicates are ignored, so ActivateBounty runs only when a job is first added.
            if (activeBounties.Contains(job)) return;
            activeBounties.Add(job);
            job.ActivateBounty();
        }


        public override void Update(int elapsedTime)
        {
            // Keeps the audio listener at the player, so positional sounds are heard relative to
            // it.
            Listener.Position = new Vector3f(Globals.player.GetPosition.X, Globals.player.GetPosition.Y, 1);

            messenger.Update(elapsedTime);
            hud.Update(elapsedTime);

            //Locomotion
            base.Update(elapsedTime);
            // Foot movement runs after inherited pathing and binding, and adds keyboard motion
            // only when the player is not bound.
            UpdateFootMovement(elapsedTime);

            //Timers
            if (punchTimer > 0)
            {
                // punchTimer may drop below zero, since AttemptPunch only checks for zero or less.
                punchTimer -= elapsedTime;
            }

            //Buttons
            combatButton.UpdateInput(elapsedTime);
            carryButton.UpdateInput(elapsedTime);


            //Death
            if (healthState == HealthState.deathImminent)
            {
                // The countdown runs only while death is imminent. In any state other than dead it
                // is restored to the full 120000, so healing below seven injuries resets it.
                imminentDeathTimer -= elapsedTime;
                if (imminentDeathTimer <= 0)
                {
                    healthState = HealthState.dead;
                    hud.UpdateHealth(injuries.ToArray(), healthState);
                }
            }
            else if (healthState != HealthState.dead)
            {
                imminentDeathTimer = IMMINENT_DEATH_TIME;
            }
        }

        public void UpdateFootMovement(int elapsedTime)
        {
            //DEATH'S EMBRACE
            if (bindMaster != null) return;
            if (healthState == HealthState.dead) return;

            //Input gathering
            Vector2i direction;
            direction.X = direction.Y = 0;

            // When both keys of a pair are held, Up/W beats Down/S and Right/D beats Left/A.
            if (InputManager.HoldKey(Keyboard.Key.Up) || InputManager.HoldKey(Keyboard.Key.W))
            {

                direction.Y = 1;
            }
            else if (InputManager.HoldKey(Keyboard.Key.Down) || InputManager.HoldKey(Keyboard.Key.S))
            {
                direction.Y = -1;
            }

            if (InputManager.HoldKey(Keyboard.Key.Right) || InputManager.HoldKey(Keyboard.Key.D))
            {
                direction.X = 1;
            }
            else if (InputManager.HoldKey(Keyboard.Key.Left) || InputManager.HoldKey(Keyboard.Key.A))
            {
                direction.X = -1;
            }

            //Horizontal movement (X)
            if (IsBlocking(position + new Vector2f(direction.X * 16, 0)) == false)
            {
                // Each axis probes 16 pixels ahead in its own direction and moves independently,
                // so a wall on one axis still lets the player slide along the other. With no key
                // held, the step is zero and nothing changes.
                position.X += SPEED * elapsedTime * direction.X;
            }

            //Vertical movement (Y)
            if (IsBlocking(position + new Vector2f(0, direction.Y * 16)) == false)
            {
                position.Y += SPEED * elapsedTime * direction.Y;
            }

        } //UpdateFootMovement

        /// <summary>
        /// Off-grid tiles count as blocking, and IsValid is checked first so the tiles array is
        /// only indexed for valid tiles. A probe less than one tile left of or above zero still
        /// truncates to tile 0.
        /// </summary>
        private bool IsBlocking(Vector2f pos)
        {
            int targetX = (int)(pos.X / Globals.TILESIZE);
            int targetY = (int)(pos.Y / Globals.TILESIZE);

            //Leaving the board?
            Vector2i tile = new Vector2i(targetX, targetY);
            if (PathFinder.IsValid(tile) && PathFinder.tiles[tile.X, tile.Y].Passable)
            {
                return false;
            }
            return true;
        } //IsBlocking

        public override void Draw2D(int elapsedTime)
        {
			messenger.Draw();
            hud.Draw();

            // The apprehend banner is drawn only in combat mode, while both buttons are drawn in
            // any mode.
            if (combatMode)
            {
                DrawManager.Draw(apprehendRectangle);
                DrawManager.Draw(apprehendText);
            }
   
            carryButton.Draw();
            combatButton.Draw();

            base.Draw2D(elapsedTime);
        } //Draw2D

        public override void Draw3D(int elapsedTime) 
        {
            if (!visible) return;

            DrawManager.batchManagerQuads.AddQuadSquare(
                position.X,
                position.Y,
                1,
                32,
                32,
                Color.White, "person");
        } //Draw3D
    } //player
} //namespace
