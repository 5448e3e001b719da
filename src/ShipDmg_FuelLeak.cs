/*
 * Ship damage that, while active and the SpaceStation screen is not on the stack, removes one fuel
 * unit every 200 units of elapsed time. While fuel remains, each tick also emits two black
 * particles that travel from the owner's position toward random points up to 128 units away on
 * each axis. Base update runs on every call, whatever the state.
 */
using System;
using System.Linq;
using SFML.Graphics;
using SFML.Audio;
using SFML.Window;

namespace bounty1
{
    public class ShipDmg_FuelLeak : ShipDamage
    {
        private int fuelTimer = 0;
        private BaseEntity owner = null;

        public ShipDmg_FuelLeak(BaseEntity _owner)
        {
            shipDamageType = ShipDamageType.fuelLeak;
            name = "FUEL LEAK";
            owner = _owner;
        }

        public override void Update(int elapsedTime)
        {
            if (shipDamageState == ShipDamageState.active)
            {
                if (Globals.screenManager.GetScreenInStack("SpaceStation") == false)
                {
                    // The timer starts at 0, so the first active update drains fuel immediately.
                    fuelTimer -= elapsedTime;
                    if (fuelTimer <= 0)
                    {
                        fuelTimer = 200;
                        // The clamp stops fuel from going below zero.
                        Globals.ship.fuelAmount = Math.Max(Globals.ship.fuelAmount - 1, 0);

                        // Particles spawn only while fuel is left, so an empty tank shows no leak.
                        if (Globals.ship.fuelAmount > 0)
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                ParticleManager.AddGenericParticle("npc", Helpers.RandInt(500, 1000),
                                    Color.Black, Color.Black, 32, 1, 0,0,
                                    owner.GetPosition.X, owner.GetPosition.Y, 1, // start position and size
                                    owner.GetPosition.X + Helpers.RandFloat(-128,128), owner.GetPosition.Y + Helpers.RandFloat(-128,128), 1); // end position and size
                            }
                        }
                    }
                }
            }

            base.Update(elapsedTime);
        }
    }
}
