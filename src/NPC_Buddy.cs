using System;

namespace bounty1
{
    /// <summary>
    /// A bounty hunter contact recruited at the bar. Asked for an assist, it joins the player's
    /// planet after a while, so Planetscape launches an NPC_Ship_Buddy for it at blast-off. Asked
    /// for fuel, it sends some after a while. Replies come as phone calls.
    /// </summary>
    public class NPC_Buddy : BaseEntity
    {
        // Request times in milliseconds.
        const int ASSIST_MINTIME = 10000;
        const int ASSIST_MAXTIME = 20000;
        const int FUEL_MINTIME = 10000;
        const int FUEL_MAXTIME = 20000;
        const int FUEL_AMOUNT = 100;

        public int history; // fights shared with the player
        public int assists; // times it came to help

        private bool assistRequested; // from ASK FOR ASSIST until HelpRequestDone
        private int assistTimer;
        private int fuelTimer;

        public NPC_Buddy() : base()
        {
            name = Globals.nameGenerator.GetName("person").ToUpper();
        }

        /// <summary>
        /// Ignored while an assist request is still running.
        /// </summary>
        public void OnClickAssist()
        {
            if (assistRequested) return;

            assistRequested = true;
            assistTimer = Helpers.RandInt(ASSIST_MINTIME, ASSIST_MAXTIME);
        }

        /// <summary>
        /// Ignored while a fuel request is still running.
        /// </summary>
        public void OnClickFuel()
        {
            if (fuelTimer > 0) return;

            fuelTimer = Helpers.RandInt(FUEL_MINTIME, FUEL_MAXTIME);
        }

        public void UpdateTimers(int elapsedTime)
        {
            if (assistTimer > 0)
            {
                assistTimer -= elapsedTime;
                if (assistTimer <= 0)
                {
                    ArriveToAssist();
                }
            }

            if (fuelTimer > 0)
            {
                fuelTimer -= elapsedTime;
                if (fuelTimer <= 0)
                {
                    Globals.ship.fuelAmount = Math.Min(Globals.ship.GetMaxFuel, Globals.ship.fuelAmount + FUEL_AMOUNT);
                    Globals.player.GetMessenger.AddMessage(name, string.Format("Sent you {0} fuel. You owe me one.", FUEL_AMOUNT), null, 0);
                }
            }
        }

        /// <summary>
        /// Joins the planet the player is on; out in space there is nothing to join, so the request
        /// ends there.
        /// </summary>
        private void ArriveToAssist()
        {
            if (!Globals.screenManager.GetScreenInStack("Planetscape"))
            {
                assistRequested = false;
                Globals.player.GetMessenger.AddMessage(name, "Can't find you out in space. Call me when you're on a planet.", null, 0);
                return;
            }

            Planet planet = Globals.player.GetCurrentPlanet;
            // A launch at an earlier blast-off left this flag set.
            markForDeletion = false;
            planet.AddEntity(this);
            assists++;
            Globals.player.GetMessenger.AddMessage(name, string.Format("I'm on {0}. If the target blasts off, I'm right behind you.", planet.GetName), null, 0);
        }

        public void HelpRequestDone()
        {
            assistRequested = false;
        }
    }
}
