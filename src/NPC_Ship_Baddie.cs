/*
 * Bounty target ship that roams, hunts the player near the first warp gate, and escapes through
 * that gate when it is open or about to open. Escape happens after the ship stays within 160 units
 * of the gate for WARPOUTTIME ms; it then deletes itself, sends an escape message and sets
 * warpDone. On death it marks its job ready to be claimed and bursts into particles. Both endings
 * call RemoveAllyShips, which clears all buddy ships only when no other live, unescaped baddie
 * remains, and BuddyNPCThanks, which sends at most one message from the owning buddy NPC.
 */
using System;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    public class NPC_Ship_Baddie : NPC_Ship
    {
        /// <summary>
        /// Milliseconds the ship must stay near an open or opening gate before it escapes.
        /// </summary>
        const int WARPOUTTIME = 3000;

        BountyJob ownerJob;

        Vector2f warpGatePosition;
        WarpGate warpgatePointer;

        /// <summary>
        /// When set, this buddy NPC receives the outcome message and its HelpRequestDone call.
        /// </summary>
        public NPC_Buddy ownerNPCBuddy;

        /// <summary>
        /// Chooses which thank-you message the buddy sends and whether its history counter rises.
        /// </summary>
        public bool hasBeenAttackedByPlayer = false;

        Vector2f baseDestination;
        /// <summary>
        /// Counts down only while the gate is open or opening and the ship is within 160 units; the
        /// closed-gate branch resets it to WARPOUTTIME.
        /// </summary>
        int warpoutTimer;

        /// <summary>
        /// Read by other baddies' RemoveAllyShips so that an escaped ship no longer counts as
        /// active.
        /// </summary>
        public bool warpDone = false;

        /// <summary>
        /// Keeps the buddy message to one even if both the escape and death paths run.
        /// </summary>
        bool hasBuddyThanked = false;

        public NPC_Ship_Baddie(BountyJob job)
        {
            MAXSPEED = 4f;

            // The gate's position is read at once, so a WarpGate must already exist among the
            // entities.
            warpgatePointer = FindWarpGate();
            warpGatePosition = warpgatePointer.GetPosition;
            ownerJob = job;
        }

        /// <summary>
        /// Returns the first entity whose exact type is WarpGate, or logs an error and returns
        /// null.
        /// </summary>
        private WarpGate FindWarpGate()
        {
            for (int i = 0; i < Globals.universescape.GetEntities.Length; i++ )
            {
                if (Globals.universescape.GetEntities[i].GetType() == typeof(WarpGate))
                {
                    return (WarpGate)Globals.universescape.GetEntities[i];
                }
            }

            Helpers.WriteLogError("NPC_Ship_Baddie cannot find valid warp gate.");
            return null;
        }
       
        protected override Vector2f UpdateMovePoint(int elapsedTime)
        {
            if (warpgatePointer.GetIsOpen || warpgatePointer.GetIsOpeningSoon)
            {
                // The escape countdown runs only within 160 units of the gate; farther away the
                // ship still flies straight at it.
                if (Helpers.GetDistance2D(warpGatePosition, GetPosition) <= 160)
                {
                    warpoutTimer -= elapsedTime;
                    if (warpoutTimer <= 0)
                    {
                        // Escape removes this ship and clears the player's target.
                        markForDeletion = true;

                        //turn off the player ship's targeting
                        Globals.ship.ClearTarget();

                        AudioManager.PlaySound("warpjump");
                        warpgatePointer.DoWarpEffect();

                        // No bounty station message is sent when the ship has no owning job.
                        if (ownerJob != null)
                        {
                            Globals.player.GetMessenger.AddTextMessage("BOUNTY STATION", String.Format(
                                "{0} ({1} HP) escaped into the warp gate. Tough break, bounty hunter.", ownerJob.GetName, hitpoints),
                                null, 0);
                        }

                        warpDone = true;

                        RemoveAllyShips();
                        BuddyNPCThanks(false);
                    }
                }

                //move straight to warp gate
                return warpGatePosition;
            }
            else
            {
                // While the gate is closed, the escape countdown is held at its full value, so
                // each approach starts a new 3000 ms wait.
                warpoutTimer = WARPOUTTIME;

                targetPointTimer -= elapsedTime;
                if (targetPointTimer <= 0)
                {
                    targetPointTimer = 500;

                    int range = 512;
                    targetPointRelativeToDestination.X = Helpers.RandFloat(-range, range);
                    targetPointRelativeToDestination.Y = Helpers.RandFloat(-range, range);

                    // The gate distance is checked only when the offset is refreshed every 500 ms.
                    // At 2000 units from the gate, the ship aims for the gate plus the offset; at
                    // 1000 units, it aims for the player plus the offset.
                    float distToWarpgate = Helpers.GetDistance2D(warpGatePosition, GetPosition);

                    //seek warpgate
                    if (distToWarpgate > 1536)
                    {
                        baseDestination = warpGatePosition;
                    }
                    //seek player
                    else
                    {
                        baseDestination = Globals.ship.GetPosition;
                    }
                }

                // targetPointTimer starts at 0, so baseDestination is set on the first call before
                // it is used.
                return baseDestination + targetPointRelativeToDestination;
            }
        }

        protected override void OnKilled()
        {
            AudioManager.PlaySound("turntabletiny");

            if (ownerJob != null)
            {
                // Only the first kill marks the job claimable and sends the return-to-station
                // message.
                if (!ownerJob.GetReadyToBeClaimed)
                {
                    ownerJob.SetReadyToBeClaimed(true);

                    string messageText = String.Format("You're carrying the bounty target ({0}). Return to the BOUNTY STATION.",
                        ownerJob.GetName);
                    Globals.player.GetMessenger.AddTextMessage("BOUNTY STATION", messageText,
                        null, 0);
                }
            }

            //blow up particles
            for (int i = 0; i < 8; i++)
            {
                // Eight particles fly from the ship's position toward random points up to 384
                // units away on each axis.
                ParticleManager.AddGenericParticle("npc", Helpers.RandInt(500, 1000), Color.Yellow, Color.Yellow,
                    128, 1, 0, 0, position.X, position.Y, 1, position.X + Helpers.RandFloat(-384, 384),
                    position.Y + Helpers.RandFloat(-384, 384), 1);
            }

            RemoveAllyShips();
            BuddyNPCThanks(true);

            // Run last: the base marks this ship for deletion and removes all bullets.
            base.OnKilled();
        }

        /// <summary>
        /// Counts other baddies (this one is skipped by reference) that still have hit points and
        /// have not warped out. If any remain, buddy ships stay; otherwise every entity of exact
        /// type NPC_Ship_Buddy is marked for deletion. For example, with two baddies where one dies
        /// while the other is still alive, the count is 1 and nothing is removed.
        /// </summary>
        void RemoveAllyShips()
        {
            //if other baddies are still active,
            //  don't remove NPC_Ship_Buddy's
            int activeBaddieCount = 0;
            for (int i = 0; i < Globals.universescape.GetEntities.Length; i++)
            {
                if (Globals.universescape.GetEntities[i] == this) continue;

                if (Globals.universescape.GetEntities[i].GetType() == typeof(NPC_Ship_Baddie))
                {
                    if (((NPC_Ship_Baddie)Globals.universescape.GetEntities[i]).hitpoints > 0)
                    {
                        if (!((NPC_Ship_Baddie)Globals.universescape.GetEntities[i]).warpDone)
                        {
                            activeBaddieCount += 1;
                        }
                    }
                }
            }

            if (activeBaddieCount > 0) return;

            //remove all NPC_Ship_Buddy's from the playing field
            for (int i = 0; i < Globals.universescape.GetEntities.Length; i++)
            {
                if (Globals.universescape.GetEntities[i].GetType() == typeof(NPC_Ship_Buddy))
                {
                    Globals.universescape.GetEntities[i].markForDeletion = true;
                }
            }
        }

        /// <summary>
        /// victory is true when called from OnKilled and false when called from the escape path;
        /// one of four messages is chosen from it and from hasBeenAttackedByPlayer.
        /// </summary>
        void BuddyNPCThanks(bool victory)
        {
            if (ownerNPCBuddy == null || hasBuddyThanked) return;

            hasBuddyThanked = true;

            //if player has not attacked the baddie, don't show thank message
            if (hasBeenAttackedByPlayer)
            {
                // The buddy's history counter rises only when the player took part.
                ownerNPCBuddy.history++;

                //killed
                if (victory)
                {
                    // Only this message puts the generated slang word in upper case.
                    string messageText = String.Format("CAPTURED THAT {0}! Thanks for the help.",
                        Globals.nameGenerator.GetName("slang").ToUpper());
                    Globals.player.GetMessenger.AddTextMessage(ownerNPCBuddy.GetName, messageText, null, 0);
                }
                //escaped
                else
                {
                    string messageText = String.Format("Dang, that {0} got away. Anyway, thanks for the help.",
                        Globals.nameGenerator.GetName("slang"));
                    Globals.player.GetMessenger.AddTextMessage(ownerNPCBuddy.GetName, messageText, null, 0);
                }
            }
            else
            {
                //killed
                if (victory)
                {
                    string messageText = String.Format("Well, I captured that {0}.", Globals.nameGenerator.GetName("slang"));
                    Globals.player.GetMessenger.AddTextMessage(ownerNPCBuddy.GetName, messageText, null, 0);
                }
                //escaped
                else
                {
                    string messageText = String.Format("Dang, that {0} got away.", Globals.nameGenerator.GetName("slang"));
                    Globals.player.GetMessenger.AddTextMessage(ownerNPCBuddy.GetName, messageText, null, 0);
                }
            }

            // Runs for all four outcomes, but only once, because of the hasBuddyThanked guard.
            ownerNPCBuddy.HelpRequestDone();
        }


    }
}
