/*
 * Player-controlled ship entity. While the player is bound to it, each Update reads arrow or WASD
 * keys to steer, applies thrust and friction, burns fuel, fires an automatic laser at hostile
 * ships, runs damage effects, and raises or lowers it between the ground and hover height.
 * TakeDamage adds a random ShipDamage to shipDamages, and an active acceleration damage blocks
 * thrust through CheckDamageTypes. Draw3D renders the ship at a height taken from hoverTransition,
 * a line down to the ground, the laser beam while zapping and the engine trail. fuelAmount and
 * shipDamages are public, and the space station screen changes them directly.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;
//=============================================================================
// Ship.cs - Player's ship.
//=============================================================================
namespace bounty1
{
    public class Ship : BaseEntity
    {
        //=============================================================================
        // variables
        //=============================================================================
        const float SPEED = 0.1F;
        /// <summary>
        /// Radians per millisecond of turning; a 16 ms frame turns 0.048 rad, just under the 0.05
        /// threshold in UpdateFlightControls where the angle snaps to the goal.
        /// </summary>
        const float TURNSPEED = 0.003F;
        const float THRUST = 0.3F;
        const float MAXSPEED = 5f;
        /// <summary>
        /// Fraction of velocity removed per update whenever friction applies; with THRUST 0.3,
        /// thrust and friction would balance at 10 per axis, so MAXSPEED 5 is the cap actually
        /// reached.
        /// </summary>
        const float FRICTION = 0.03f;
        /// <summary>
        /// Drawn height when hoverTransition is 1; Draw3D interpolates from 1 up to this value.
        /// </summary>
        const float HOVERHEIGHT = 450;
        const int DEFAULTFUEL = 300;
        const int MAXFUEL = 500;
        /// <summary>
        /// At this rate the default 300 units last 300 seconds of flight, and a full 500 last 500
        /// seconds.
        /// </summary>
        const int FUELRATE = 1000; // how many milliseconds it takes for fuel to deplete

        const int LASERTIME = 100;   // lack of control to do a zap attack
        /// <summary>
        /// Cooldown after a zap ends before the next scan may fire; also used as the camera shake
        /// duration for each shot.
        /// </summary>
        const int LASERDELAY = 200;

        /// <summary>
        /// 0 means on the ground and 1 means fully hovering; GetIsLanded and Draw3D both read it.
        /// </summary>
        float hoverTransition;

        float angle;
        bool CanHover;
        Vector2f velocity;
        TrailManager trailManager;



        int fuelMaxAmount = MAXFUEL;
        public int fuelAmount = DEFAULTFUEL;
        /// <summary>
        /// Counts down only while flying; it starts at 0, so the first flying update spends one
        /// unit immediately.
        /// </summary>
        int fuelTimer;
        public List<ShipDamage> shipDamages;

        /// <summary>
        /// laserScanTimer spaces out target checks, while laserTimer holds either the zap duration
        /// or the cooldown, depending on laserState.
        /// </summary>
        int laserScanTimer;
        int laserTimer;
        LaserState laserState;
        enum LaserState
        {
            off,
            zapping
        }
        /// <summary>
        /// Kept between scans until the target is destroyed or ClearTarget is called, so the laser
        /// stays on one ship even while that ship is out of range.
        /// </summary>
        BaseEntity laserTarget;



        //=============================================================================
        // methods
        //=============================================================================
        // constructor
        public Ship()
        {
            trailManager = new TrailManager();
            trailManager.SetHeight((int)HOVERHEIGHT);
            trailManager.SetColor(Color.Green);
            shipDamages = new List<ShipDamage>();
        }

        // getters/setters
        public float GetAngle
        {
            get { return angle; }
        }
        public int GetMaxFuel
        {
            get { return fuelMaxAmount; }
        }
        public bool GetIsLanded
        {
            get { return hoverTransition <= 0f; }
        }


        // I just got attacked!
        public void TakeDamage(int value)
        {
            AudioManager.PlaySound("damage");
            Globals.universescape.GetCamera.DoShake(300, 64f);
            for(int i = 0; i<4; i++)
            {
                ParticleManager.AddGenericParticle("npc", Helpers.RandInt(200, 500), Color.Yellow, Color.Yellow,
                    32, 1, 0f, 0f, position.X, position.Y, 1f,
                    position.X + Helpers.RandFloat(-128, 128), position.Y + Helpers.RandFloat(-128, 128), 1f);

            }
            // Picks one damage kind at random using the count of ShipDamageType names; the kinds
            // array is rebuilt on every call, so each hit adds a new instance to the list.
            int numShipDamage = Enum.GetNames(typeof(ShipDamage.ShipDamageType)).Length;
            int randDamageType = Helpers.RandInt(0, numShipDamage);
            ShipDamage[] kinds =
                new ShipDamage[] {
                        new ShipDmg_Acceleration(),
                        new ShipDmg_FuelLeak(this)
                };
            shipDamages.Add(kinds[randDamageType]);
            // The HUD receives an array snapshot, so it has to be refreshed after every change to
            // shipDamages, both here and in the space station.
            Globals.player.GetHud.UpdateShipStatus(shipDamages.ToArray());
        }

        public void SetCanHover(bool value)
        {
            CanHover = value;
            // Turning hover on sets the transition straight to fully raised instead of easing up.
            if(value == true)
                hoverTransition = 1f;
        }
        public void SetVelocity(Vector2f vec)
        {
            velocity = vec;
        }

        public void ClearTarget()
        {
            laserTarget = null;
        }

        public void ClearTrails()
        {
            trailManager.Clear();
        }
        /// <summary>
        /// Returns true only when a direction key is held and the player is alive; it turns the
        /// ship toward the held direction, and Update uses the result as the thrust flag.
        /// </summary>
        bool UpdateFlightControls(int elapsedTime)
        {
            if (Globals.player.GetHealthState == Player.HealthState.dead)
                return false;
            Vector2f offset = new Vector2f(); // this is the goal.  We are going towards this
            // Up and down exclude each other, as do left and right, but one of each combines into
            // a diagonal; Up plus Right gives (100, -100), a goal up and to the right in screen
            // coordinates.
            if (InputManager.HoldKey(Keyboard.Key.Up) || InputManager.HoldKey(Keyboard.Key.W))
                offset.Y = -100;
            else if (InputManager.HoldKey(Keyboard.Key.Down) || InputManager.HoldKey(Keyboard.Key.S))
                offset.Y = 100;
            if (InputManager.HoldKey(Keyboard.Key.Left) || InputManager.HoldKey(Keyboard.Key.A))
                offset.X = -100;
            else if (InputManager.HoldKey(Keyboard.Key.Right) || InputManager.HoldKey(Keyboard.Key.D))
                offset.X = 100;
            if (offset.X == 0 && offset.Y == 0)
                return false; // we are not flying.  The goal is to stay at the same position
            float goalAngle = Helpers.GetVectorAngle(position, position + offset);
            float difference = Helpers.GetAngleDifference(angle, goalAngle);
            // Within 0.05 rad the angle is set exactly to the goal so the ship does not swing past
            // it; otherwise TurnToFace decides which way to rotate.
            if (Math.Abs(difference) > .05f)
            {
                if (Helpers.TurnToFace(angle, goalAngle))
                    RotateLeft(elapsedTime);
                else
                    RotateRight(elapsedTime);
            }
            else
                angle = goalAngle;
            return true;
        }
        void RotateLeft(float elapsedTime)
        {
            angle -= TURNSPEED * elapsedTime;
        }
        void RotateRight(float elapsedTime)
        {
            angle += TURNSPEED * elapsedTime;
        }
        /// <summary>
        /// Velocity is built from sin and cos of angle in a Y-up frame, which is why position.Y is
        /// decreased below to move on screen.
        /// </summary>
        void UpdateThrust(int elapsedTime, bool thrusting)
        {
            Vector2f forwardVector = new Vector2f();
            forwardVector.Y = (float)Math.Sin(angle);
            forwardVector.X = (float)Math.Cos(angle);
            Vector2f velocityChange = forwardVector * (thrusting ? THRUST : 0);
            Vector2f frictionVector = FRICTION * velocity;
            // Friction is skipped only when not hovering and not thrusting; velocityChange is zero
            // then, so velocity stays unchanged and the ship drifts. Otherwise thrust is added and
            // 3% of velocity removed: velocity 5 gives 5 + 0.3 - 0.15 = 5.15, which is then
            // clamped back to 5.
            if(!CanHover && thrusting == false)
            {
                velocity += velocityChange;
            }
            else
            {

            velocity += velocityChange - frictionVector;
            }
            // Clamping is per axis, so diagonal speed can reach about 7.07 with 5 on each axis.
            velocity.X = Helpers.Clamp(velocity.X, -MAXSPEED, MAXSPEED);
            velocity.Y = Helpers.Clamp(velocity.Y, -MAXSPEED, MAXSPEED);
            position.X += velocity.X;
            position.Y -= velocity.Y;

        }

        /// <summary>
        /// Returns the first entity whose exact type is NPC_Ship_Baddie, has hit points left and
        /// has not finished warping; subclasses do not match because the types are compared for
        /// equality.
        /// </summary>
        BaseEntity GetHostileTarget(int elapsedTime)
        {
            for(int i = 0; i<Globals.universescape.GetEntities.Length; i++)
            {
                if(Globals.universescape.GetEntities[i].GetType() == typeof(NPC_Ship_Baddie))
                {
                    if(((NPC_Ship_Baddie)Globals.universescape.GetEntities[i]).GetHitPoints > 0
                    && ((NPC_Ship_Baddie)Globals.universescape.GetEntities[i]).warpDone == false)
                        return Globals.universescape.GetEntities[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Two-state cycle. In off, both timers must run out before a scan, and scans then repeat
        /// every LASERTIME ms; a target in range switches to zapping for LASERTIME ms, then back to
        /// off with a LASERDELAY cooldown, so at most one shot lands per 300 ms.
        /// </summary>
        void UpdateLaser(int elapsedTime)
        {
            if(laserState == LaserState.off)
            {
                laserScanTimer -= elapsedTime;
                laserTimer -= elapsedTime;
                if(laserTimer <= 0 && laserScanTimer <= 0)
                {
                    laserScanTimer = LASERTIME;
                    if(laserTarget == null)
                        laserTarget = GetHostileTarget(elapsedTime);
                    if(laserTarget == null)
                        return;
                    // The range checked is the target's own laser range, not a value belonging to
                    // this ship.
                    int range = ((NPC_Ship)laserTarget).GetLaserRange;
                    float dist = Helpers.GetDistance2D(position, laserTarget.GetPosition);
                    if(dist <= range)
                    {
                        laserState = LaserState.zapping;
                        laserTimer = LASERTIME;
                        AudioManager.PlaySound("laser");
                        Globals.universescape.GetCamera.DoShake(LASERDELAY, 16f);
                        int hitPointsLeft = ((NPC_Ship)laserTarget).TakeDamage(1); // hits for one damage
                        if(laserTarget.GetType() == typeof(NPC_Ship_Baddie))
                            ((NPC_Ship_Baddie)laserTarget).hasBeenAttackedByPlayer = true;
                        // Clearing the target on a kill lets the next scan pick a new one.
                        if(hitPointsLeft <= 0) // ship destroyed
                            laserTarget = null;
                    }
                }
            }
            else if(laserState == LaserState.zapping)
            {
                laserTimer -= elapsedTime;
                if(laserTimer <= 0)
                {
                    laserTimer = LASERDELAY;
                    laserState = LaserState.off;
                    laserScanTimer = LASERTIME;
                }
            }
        }
        //====================================================================
        // universe update
        //====================================================================
        public override void Update(int elapsedTime)
        {
            // Controls, fuel, laser and damage effects run only while the player is bound to this
            // ship; otherwise the ship only lowers its hover.
            if(Globals.player.BindMaster == this)
            {
                // The laser is paused while a Planetscape screen is on the stack.
                if(!Globals.screenManager.GetScreenInStack("Planetscape"))
                    UpdateLaser(elapsedTime);
                
                // update damage timers - these can assist or hinder
                for(int i = 0; i<shipDamages.Count; i++)
                    shipDamages[i].Update(elapsedTime);
                
                // update control schemes
                // update is flying or not - can nullify by certain damage types
                bool isFlying = UpdateFlightControls(elapsedTime);
                // Key input can be overridden: no fuel, a dead player or active acceleration
                // damage all turn thrust off, and UpdateThrust's friction rule then decides
                // whether the ship drifts.
                if(fuelAmount <= 0 || Globals.player.GetHealthState == Player.HealthState.dead)
                    isFlying = false;
                if(CheckDamageTypes(ShipDamage.ShipDamageType.acceleration) == true)
                    isFlying = false; // acceleration damage does not allow flying
                UpdateThrust(elapsedTime, isFlying);

                
                if(isFlying)
                {
                    fuelTimer -= elapsedTime;
                    if(fuelTimer <= 0)
                    {
                        fuelAmount--;
                        // Floors the fuel at zero; once it reaches zero, isFlying is already
                        // false, so this branch is not reached again.
                        if(fuelAmount < 0)
                            fuelAmount = 0;
                        fuelTimer = FUELRATE;
                    }
                }

                if(CanHover)
                {
                    // Helpers.Transition moves hoverTransition at a rate of 500; the unbound
                    // branch passes -500 to run it the other way so the ship settles.
                    hoverTransition = Helpers.Transition(elapsedTime, hoverTransition, 500f);
                }
                else
                {
                    // Without hover, the ship is put on the ground at once.
                    hoverTransition = 0f;
                }

                // Trail points are emitted at an offset of -16 along the negated angle, matching
                // the flipped Y axis used for movement.
                Vector2f trailPoint = position + Helpers.GetAngledVector(-16f, -angle);
                trailManager.Update(elapsedTime, trailPoint, isFlying);




            }
            else
            {
                hoverTransition = Helpers.Transition(elapsedTime, hoverTransition, -500f);
            }
            base.Update(elapsedTime);
        }

        /// <summary>
        /// Only damages whose GetIsActive is true count, so an inactive entry of the requested type
        /// is ignored.
        /// </summary>
        public bool CheckDamageTypes(ShipDamage.ShipDamageType type)
        {
            for(int i = 0; i<shipDamages.Count; i++)
            {
                if(shipDamages[i].GetDamageType == type && shipDamages[i].GetIsActive == true)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Unbinding hands control back to the player on foot and stops the controlled branch of
        /// Update, so the ship then lowers its hover.
        /// </summary>
        public void OnLand()
        {
            Globals.player.Bind(null);
            Globals.player.SetVisible(true);
        }

        //====================================================================
        // universe drawing functions
        //====================================================================
        public override void Draw3D(int elapsedTime)
        {
            // hoverTransition 0 draws at height 1 and 1 draws at 450; for example, 0.5 gives 1 +
            // 449 * 0.5 = 225.5.
            float height = Helpers.Lerp(1f, HOVERHEIGHT, hoverTransition);

            // The trail height follows the ship's current height every frame.
            trailManager.SetHeight((int)height);

            DrawManager.batchManagerQuads.AddBatchQuadRotated(
                position.X, position.Y, height,
                32, 32, angle,
                Color.White, "ship");

            // The vertical line to the ground is drawn only when the ship is above its resting
            // height of 1.
            if(height > 1f)
            {
                DrawManager.batchManagerLines.AddLine(position.X, position.Y, height, position.X, position.Y, 0,
                    Color.White, Color.White);
            }

            if(laserState == LaserState.zapping && laserTarget != null)
            {
                DrawManager.batchManagerLines.AddLine(
                    position.X, position.Y, 1,
                    laserTarget.GetPosition.X, laserTarget.GetPosition.Y, 1f,
                    Color.Yellow, Color.Yellow);
            }

            trailManager.Draw3D();

        }
    }
}
