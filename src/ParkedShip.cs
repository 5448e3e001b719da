/*
 * A parked ship that sits idle until BlastOff is called, then goes through an ignition delay and a
 * takeoff climb before it removes itself. BlastOff sets the state, the timer and a red tint and
 * emits particles. Update counts down the ignition, then raises and spins the ship during takeoff.
 * Draw3D renders the ship at its current height, with a line down to the ground while it takes
 * off.
 */
using SFML;
using SFML.Graphics;
using SFML.Window;
using Tao.OpenGl;

namespace bounty1
{
    public class ParkedShip : BaseEntity
    {
        private enum ParkedShipState
        {
            idle,
            ignition,
            takeoff
        }
        /// <summary>
        /// Starts as idle, the enum's first value, because the constructor never sets it.
        /// </summary>
        ParkedShipState parkedShipState;
        private float angle;
        private float hoverTransition;
        private float positionZ;
        private int stateTimer;
        private SFML.Graphics.Color shipColor;


        public ParkedShip() : base()
        {
            positionZ = 1;
            // Each ship gets its own starting angle, anywhere from -4 to 4.
            angle = Helpers.RandFloat(-4, 4);
            shipColor = new Color(160, 160, 160);
        }

        public void BlastOff()
        {
            AudioManager.PlaySound("ignition");
            parkedShipState = ParkedShipState.ignition;
            // Ignition lasts 1000 ms of elapsed time before takeoff begins.
            stateTimer = 1000;
            shipColor = new Color(255, 64, 64);
            for (int i = 0; i < 6; ++i)
            {
                // Six particles each run from the ship toward a point up to 128 units away on each
                // axis.
                ParticleManager.AddGenericParticle("npc", Helpers.RandInt(400, 700), Color.White, Color.White, 64, 1, 0,0
                    , position.X, position.Y, 1, position.X + Helpers.RandFloat(-128, 128), position.Y + Helpers.RandFloat(-128,128), 1);
            }
        }


        #region game flow methods
        public override void Update(int elapsedTime)
        {
            if (parkedShipState == ParkedShipState.ignition)
            {
                stateTimer -= elapsedTime;
                if (stateTimer <= 0)
                {
                    parkedShipState = ParkedShipState.takeoff;
                    AudioManager.PlaySound("blastoff");
                }
            }
            else if (parkedShipState == ParkedShipState.takeoff)
            {
                hoverTransition = Helpers.Transition(elapsedTime, hoverTransition, 4000);
                // Height follows the transition value, e.g. 0.5 gives 1 + 511 × 0.5 = 256.5.
                positionZ = Helpers.Lerp(1, 512, hoverTransition);
                // The angle rises by 1 for every 1000 ms of elapsed time.
                angle += elapsedTime * 0.001f;

                // Once the transition reaches 1, at height 512, the ship is flagged for deletion;
                // base.Update still runs for this frame.
                if (hoverTransition >= 1)
                {
                    markForDeletion = true;
                }
            }

			base.Update(elapsedTime);
        }

        public override void Draw3D(int elapsedTime)
        {
            if (parkedShipState == ParkedShipState.takeoff)
            {
                // Draws a vertical line from the ship down to z 0.
                DrawManager.batchManagerLines.AddLine(position.X, position.Y, positionZ,
                    position.X, position.Y, 0, Color.White, Color.White);
            }
            DrawManager.batchManagerQuads.AddBatchQuadRotated(position.X, position.Y, positionZ, 
                32, 32, angle, shipColor, "ship");
        }
        #endregion
    } // end of class ParkedShip
}
