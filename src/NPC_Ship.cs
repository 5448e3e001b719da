/*
 * Abstract base for computer-controlled ships that steer toward a moving point, fire through a
 * ShipGun, track hit points and draw themselves with a trail, an HP label and a stippled range
 * circle. Each Update runs the gun, then UpdateFlightControls, which asks the overridable
 * UpdateMovePoint for a destination and turns toward it, then UpdateThrust to move, then the trail
 * and the base update. The angle and velocity fields link steering to movement. Subclasses change
 * where the ship heads by overriding UpdateMovePoint, and what happens on death by overriding
 * OnKilled.
 */
using System;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    public abstract class NPC_Ship : BaseEntity
    {
        /// <summary>
        /// Added to velocity along the heading on every thrusting update, not scaled by elapsed
        /// time.
        /// </summary>
        const float THRUST = 0.3f;

        /// <summary>
        /// Starting hit points are rolled between these bounds in the constructor.
        /// </summary>
        const int HP_MAX = 100;
        const int HP_MIN = 50;

        int laserRange;

        public int GetLaserRange { get { return laserRange; } }
        public int GetHitPoints { get { return hitpoints; } }
        /// <summary>
        /// Per-axis velocity limit, which subclasses may lower (the baddie ship sets 4).
        /// </summary>
        protected float MAXSPEED = 5f;
        /// <summary>
        /// Radians turned per millisecond; a 16 ms update turns 0.048 radians.
        /// </summary>
        protected float TURNSPEED = 0.003f;

        protected TrailManager trailManager;

        protected float angle;
        Vector2f velocity = new Vector2f();

        /// <summary>
        /// Milliseconds until a new random offset is picked; it starts at 0, so the first
        /// UpdateMovePoint call picks one immediately.
        /// </summary>
        protected int targetPointTimer;
        protected Vector2f targetPointRelativeToDestination;

        private ShipGun shipGun;
        protected int hitpoints;

        public NPC_Ship()
        {
            laserRange = 384;

            trailManager = new TrailManager();
            trailManager.SetHeight(2);
            trailManager.SetColor(new Color(255, 128, 128));

            shipGun = new ShipGun(this);
            shipGun.SetVolleyCount( Helpers.RandInt(3, 8) );

            // Hit points are rounded down to a multiple of 5, so a roll of 73 becomes 70.
            hitpoints = Helpers.RandInt(HP_MIN, HP_MAX);
            hitpoints -= hitpoints % 5;
        }

        /// <summary>
        /// No clamping is done, so the returned value can be negative, and every hit that leaves
        /// hit points at or below zero calls OnKilled again.
        /// </summary>
        public int TakeDamage(int amount)
        {
            hitpoints -= amount;
            if (hitpoints <= 0) OnKilled();
            return hitpoints;
        }

        /// <summary>
        /// Marks this ship for deletion and removes every Bullet entity, walking from last to first
        /// so that RemoveAt at i does not shift the entries still to be visited.
        /// </summary>
        protected virtual void OnKilled()
        {
            markForDeletion = true;

            for (int i = Globals.universescape.GetEntities.Length - 1; i >= 0; i--)
            {
                if (Globals.universescape.GetEntities[i].GetType() == typeof(Bullet))
                {
                    Globals.universescape.GetEntityList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Every 500 ms a new offset is rolled, between -512 and 512 on each axis, around the
        /// player's ship. With the player at (1000, 1000) and an offset of (200, -300), the ship
        /// aims for (1200, 700).
        /// </summary>
        protected virtual Vector2f UpdateMovePoint(int elapsedTime)
        {
            targetPointTimer -= elapsedTime;
            if (targetPointTimer <= 0)
            {
                targetPointTimer = 500;

                int range = 512;
                targetPointRelativeToDestination.X = Helpers.RandFloat(-range, range);
                targetPointRelativeToDestination.Y = Helpers.RandFloat(-range, range);
            }

            return Globals.ship.GetPosition + targetPointRelativeToDestination;
        }

        /// <summary>
        /// returns true if currently thrusting
        /// </summary>
        /// <param name="elapsedTime">time since last update, in ms</param>
        protected bool UpdateFlightControls(int elapsedTime)
        {
            // This always returns true, so ships using it thrust on every update.
            Vector2f targetPoint = UpdateMovePoint(elapsedTime);
            
            //get the angle between our position and the target point
            float result = Helpers.GetVectorAngle(position, targetPoint);
            //negate, because sfml uses flipped Y axis
            result = -result;

            //find the difference between the direction we're facing and the direction we need to face
            float difference = Helpers.GetAngleDifference(angle, result);
            //if the angle difference is big enough,
            //choose a direction to turn and turn that way
            if (Math.Abs(difference) > 0.2f)
            {
                // TurnToFace picks the turn direction. Once the heading is within 0.2 radians of
                // the target, the angle snaps straight to it instead of turning.
                if (Helpers.TurnToFace(angle, result))
                    RotateLeft(elapsedTime);
                else
                    RotateRight(elapsedTime);
            }
            else
            {
                angle = result;
            }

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
        /// Each axis is clamped separately, so diagonal speed can reach MAXSPEED times √2, about
        /// 7.07 at the default 5. The elapsedTime argument does not enter the motion.
        /// </summary>
        protected void UpdateThrust(int elapsedTime, bool thrusting)
        {
            Vector2f angledVector = new Vector2f() { Y = (float)Math.Sin(angle), X = (float)Math.Cos(angle) };
            Vector2f thrustVelocity = angledVector * (thrusting ? THRUST : 0);
            velocity += thrustVelocity;

            velocity.X = Helpers.Clamp(velocity.X, -MAXSPEED, MAXSPEED);
            velocity.Y = Helpers.Clamp(velocity.Y, -MAXSPEED, MAXSPEED);

            position.X += velocity.X;
            // Y is subtracted because the angle is measured with Y up, while SFML's Y axis points
            // down.
            position.Y -= velocity.Y;
        }

        public override void Update(int elapsedTime)
        {
            shipGun.Update(elapsedTime, position, Globals.ship.GetPosition, Globals.universescape.GetEntityList);

            bool thrusting = UpdateFlightControls(elapsedTime);

            UpdateThrust(elapsedTime, thrusting);

            // The trail starts 16 units behind the ship along its heading, with the angle negated
            // for the flipped Y axis.
            Vector2f offset = position + Helpers.GetAngledVector(-16, -angle);
            trailManager.Update(elapsedTime, offset, thrusting);

            base.Update(elapsedTime);
        }

        #region drawing

        public override void Draw2D(int elapsedTime)
        {
            base.Draw2D(elapsedTime);
        }

        public override void Draw3D(int elapsedTime)
        {
            // The HP label is placed laserRange + 64 units above the ship, clear of the range
            // circle drawn below.
            string displayText = string.Format("{0} HP", hitpoints);
            DrawManager.batchManagerText.AddString(displayText, new Color(255, 128, 128), 6, position.X, position.Y - laserRange - 64, 1, TextAlign.centerCenter);

            DrawManager.batchManagerQuads.AddBatchQuadRotated(position.X, position.Y, 2, 32, 32,
                angle, new Color(255, 128, 128), "ship");

            trailManager.Draw3D();

            // The stippled circle's radius is laserRange, 384, showing the reach of this ship's
            // laser.
            DrawManager.DrawCircleStippleBatch(position.X, position.Y, 1, laserRange, 12, new Color(255, 128, 128));
        }

        #endregion
    }
}
