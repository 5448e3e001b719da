/*
 * Allied ship that chases the first baddie it finds, or stays near the player when there is none,
 * and shoots it with a short laser that does 1 damage per shot. UpdateMovePoint picks the target,
 * UpdateLaser works through an off/firing cycle against it, and Draw3D draws the beam only during
 * the firing phase. Update reuses the inherited steering, thrust and trail, but does not run the
 * inherited ship gun or the base entity update. Drawing shows a blue ship and trail, without the
 * HP label or range circle.
 */
using SFML.Window;
using SFML.Graphics;

namespace bounty1
{
    public class NPC_Ship_Buddy : NPC_Ship
    {
        /// <summary>
        /// The pause between shots is rolled between these bounds, in milliseconds.
        /// </summary>
        const int FIRE_MINRATE = 200;
        const int FIRE_MAXRATE = 600;

        /// <summary>
        /// Set by UpdateMovePoint from GetHostile, and cleared when the target's hit points reach
        /// zero.
        /// </summary>
        BaseEntity targetEnt;

        /// <summary>
        /// The laser cycles between two states: off until laserTimer runs out, then firing for 100
        /// ms, then off again with a random 200–600 ms wait. A shot at 0 ms stays visible until
        /// about 100 ms; with a 350 ms wait, the next shot comes at about 450 ms.
        /// </summary>
        LaserState laserState;
        int laserTimer;

        public NPC_Ship_Buddy() : base()
        {
            trailManager.SetColor(new Color(0, 192, 255));
            trailManager.SetLifetime(500);
        }

        void UpdateLaser(int elapsedTime)
        {
            if (targetEnt == null) return;
            // The target is cast to NPC_Ship_Baddie, so targetEnt must only ever hold a baddie;
            // GetHostile only returns those. A target killed by another is dropped, so
            // UpdateMovePoint looks for a new hostile.
            if (((NPC_Ship_Baddie)targetEnt).GetHitPoints <= 0) { targetEnt = null; return; }

            laserTimer -= elapsedTime;
            if (laserState == LaserState.off)
            {
                if (laserTimer <= 0)
                {
                    laserTimer = 100;
                    laserState = LaserState.firing;

                    AudioManager.PlaySound("laser");

                    ((NPC_Ship_Baddie)targetEnt).TakeDamage(1);
                    // If this shot kills the target, the target is dropped at once; laserState
                    // stays firing, but Draw3D skips the beam because targetEnt is null.
                    if (((NPC_Ship_Baddie)targetEnt).GetHitPoints <= 0)
                    {
                        targetEnt = null;
                        return;
                    }
                }
            }
            else if (laserState == LaserState.firing)
            {
                if (laserTimer <= 0)
                {
                    laserTimer = Helpers.RandInt(FIRE_MINRATE, FIRE_MAXRATE);
                    laserState = LaserState.off;
                }
            }
        }

        private enum LaserState
        {
            off = 0,
            firing,
        }

        /// <summary>
        /// Returns the first entity whose exact type is NPC_Ship_Baddie, or null if there is none.
        /// </summary>
        BaseEntity GetHostile()
        {
            for (int i = 0; i < Globals.universescape.GetEntities.Length; i++)
            {
                if (Globals.universescape.GetEntities[i].GetType() == typeof(NPC_Ship_Baddie))
                {
                    return Globals.universescape.GetEntities[i];
                }
            }

            return null;
        }

        public override void Update(int elapsedTime)
        {
            UpdateLaser(elapsedTime);

            bool thrusting = UpdateFlightControls(elapsedTime);

            UpdateThrust(elapsedTime, thrusting);

            Vector2f offset = position + Helpers.GetAngledVector(-16, -angle);
            trailManager.Update(elapsedTime, offset, thrusting);
        }

        /// <summary>
        /// A new target is looked for only on the 500 ms refresh, so after a kill the ship heads
        /// toward the player for up to 500 ms.
        /// </summary>
        protected override Vector2f UpdateMovePoint(int elapsedTime)
        {
            targetPointTimer -= elapsedTime;

            if (targetPointTimer <= 0)
            {
                if (targetEnt == null) targetEnt = GetHostile();

                targetPointTimer = 500;

                int range = 512;
                targetPointRelativeToDestination.X = Helpers.RandFloat(-range, range);
                targetPointRelativeToDestination.Y = Helpers.RandFloat(-range, range);
            }

            // The same random offset, up to 512 units per axis, is applied around the target, or
            // around the player's ship when there is no target.
            return (targetEnt == null) ? Globals.ship.GetPosition + targetPointRelativeToDestination :
                targetEnt.GetPosition + targetPointRelativeToDestination;
        }

        public override void Draw3D(int elapsedTime)
        {
            // The beam is drawn only while firing and while a target is still held.
            if (laserState == LaserState.firing)
            {
                if (targetEnt != null)
                {
                    Color laserColor = new Color(224, 224, 0);
                    DrawManager.batchManagerLines.AddLine(position.X, position.Y, 2, targetEnt.GetPosition.X, targetEnt.GetPosition.Y, 2,
                        laserColor, laserColor);
                }
            }

            DrawManager.batchManagerQuads.AddBatchQuadRotated(position.X, position.Y, 2, 32, 32,
                angle, new Color(0, 192, 255), "ship");

            trailManager.Draw3D();
        }
    }
}
