using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;
using Xunit;

namespace bounty1.Tests
{
    /// <summary>
    /// The phone, its calls and messages, the associates, the burner blast, the clock's expiry, and
    /// the bounty-hunter contacts recruited at the bar, driven through a new run with the game's own
    /// buttons and keys; then the rules they rest on.
    /// </summary>
    public class PhoneTests
    {
        // Window positions (1024x768): the phone icon; the phone's buttons sit at X 215 once it has
        // slid up (screen top 488): main menu 508/538/568, bounty list 508+30i, associates 633+30i,
        // contacts 518+30i, a contact's actions 578/608/638/668, ACTIVATE 688.
        const int PHONE_X = 50, PHONE_Y = 718, PX = 215, BOUNTIES = 508, BURNER = 538, CONTACTS = 568, ACTIVATE = 688;
        const int MIDX = 512, SPACE_LAND_Y = 688, SHIP_Y = 728, BLASTOFF_X = 854, ENTER_Y = 678;
        // The stack of unread messages: the newest at the bottom, each 56 pixels above the next.
        const int STACK_BOTTOM = 768 - 144, STACK_X = 60;

        static Screen TopScreen() { return GameHost.Screens().Last(); }


        static List<Message> Msgs() { return GameHost.Field<List<Message>>(Globals.player.GetMessenger, "messages"); }

        /// <summary>Every message as "state|title|text|top of its box".</summary>
        static string[] Messages()
        {
            return GameHost.Run(() => Msgs().Select(m => string.Join("|", m.GetMessageState, GameHost.Field<Text>(m, "titleText").DisplayedString,
                GameHost.Field<Text>(m, "bodyText").DisplayedString, GameHost.Field<RectangleShape>(m, "box").Position.Y)).ToArray());
        }

        static bool Ringing() { return GameHost.Run(() => GameHost.Field<bool>(Globals.player.GetHud, "ringing")); }

        static int Cash() { return GameHost.Run(() => Globals.player.cash); }

        /// <summary>Title screen, GODSPEED SPACE BOUNTY HUNTER, at 10 AM (away from happy hour and midnight).</summary>
        static void NewRun()
        {
            GameHost.ToTitle();
            GameHost.FramesUntil(() => GameHost.TopIs("TitleScreen"), 30);
            GameHost.Click(MIDX, 568);
            GameHost.FramesUntil(() => GameHost.TopIs("Universescape"), 60);
            GameHost.Run(() => Globals.time = 600);
        }

        /// <summary>Signs the first job on the board as the board does.</summary>
        static BountyJob Sign()
        {
            return GameHost.Run(() => { var job = Globals.bountyjobs[0]; job.SetActive(); Globals.player.AddBountyjob(job); return job; });
        }

        /// <summary>Puts the ship over the planet or the bar in space and presses LAND.</summary>
        static void LandOn(BaseEntity place, string screen)
        {
            GameHost.Run(() => { Globals.ship.SetPositionAbsolute(place.GetPosition); Globals.ship.SetVelocity(new Vector2f(0, 0)); });
            GameHost.Frames(3);
            GameHost.Click(MIDX, SPACE_LAND_Y);
            GameHost.FramesUntil(() => GameHost.TopIs(screen), 30);
        }

        /// <summary>Hovers the ship to the nearest floor tile and presses the planet's LAND.</summary>
        static void Touchdown()
        {
            GameHost.Run(() =>
            {
                Vector2i floor;
                Assert.True(PathFinder.GetClosestUnblockedTileToPosition(Globals.ship.GetPosition.X, Globals.ship.GetPosition.Y, out floor));
                Globals.ship.SetPosition(floor);
            });
            GameHost.Frames(2);
            GameHost.Click(MIDX, SHIP_Y);
            Assert.True(GameHost.Run(() => Globals.player.BindMaster == null), "LAND did not set the player down");
        }

        /// <summary>Clicks the phone icon and then the phone's buttons at these heights.</summary>
        static void Phone(params int[] buttons)
        {
            GameHost.Click(PHONE_X, PHONE_Y);
            GameHost.FramesUntil(() => GameHost.TopIs("PhoneScreen"), 30);
            foreach (var y in buttons)
            {
                GameHost.Click(PX, y);
                GameHost.Frames(4);
            }
        }

        static string PhoneText() { return GameHost.Run(() => GameHost.Field<Text>(TopScreen(), "infotext").DisplayedString); }

        /// <summary>A click above the phone closes it.</summary>
        static void ClosePhone()
        {
            GameHost.Click(600, 300);
            GameHost.FramesUntil(() => !Globals.screenManager.GetScreenInStack("PhoneScreen"), 30);
        }

        /// <summary>Runs the game for this long in half-second frames.</summary>
        static void Step(int ms)
        {
            GameHost.Run(() => { for (; ms > 0; ms -= 500) Globals.screenManager.Update(500); });
            GameHost.Frames(2);
        }

        // ---------------------------------------------------------------- jobs

        [Fact]
        public void CallingAnAssociateRingsAndAnsweringShowsTheReplyThatAClickRemoves()
        {
            NewRun();
            var job = Sign();
            Phone(BOUNTIES, BOUNTIES, 633);
            var associate = GameHost.Run(() => job.GetAssociates[0]);
            Assert.StartsWith(associate.GetName + "\n\nMESSAGE LEFT.", PhoneText());
            ClosePhone();

            GameHost.Frames(60);
            Assert.Equal("inactive", Messages().Single().Split('|')[0]);
            Assert.False(Ringing());
            GameHost.FramesUntil(() => Msgs().Single().GetMessageState == Message.MessageState.calling, 120);
            Assert.True(Ringing());

            GameHost.Click(PHONE_X, PHONE_Y);
            Assert.False(Ringing());
            Assert.False(GameHost.Run(() => Globals.screenManager.GetScreenInStack("PhoneScreen")), "answering opened the phone");
            var reply = Messages().Single().Split('|');
            Assert.Equal(new[] { "unread", associate.GetName, STACK_BOTTOM.ToString() }, new[] { reply[0], reply[1], reply[3] });
            Assert.Contains(GameHost.Run(() => "region of planet " + job.GetNPCBounty.GetPlanet.GetName), reply[2]);

            GameHost.Click(STACK_X, STACK_BOTTOM + 20);
            GameHost.Frames(2);
            Assert.Empty(Messages());
        }

        [Fact]
        public void BurnerBlastChargesTenOnAPlanetAndRingsTheBountiesThere()
        {
            NewRun();
            var job = Sign();
            var elsewhere = GameHost.Run(() => Globals.bountyjobs.Skip(1).Select(j => { j.SetActive(); Globals.player.AddBountyjob(j); return j; })
                .First(j => j.GetNPCBounty.GetPlanet != job.GetNPCBounty.GetPlanet));
            Func<BountyJob, SoundStatus> ring = j => GameHost.Run(() => GameHost.Field<Sound>(j.GetNPCBounty, "ringtone").Status);

            // Out in space the blast does nothing and costs nothing.
            Phone(BURNER);
            Assert.StartsWith("BURNER BLAST", PhoneText());
            GameHost.Click(PX, ACTIVATE);
            Assert.Equal(200, Cash());
            Assert.True(GameHost.Run(() => GameHost.TopIs("PhoneScreen")));
            ClosePhone();

            LandOn(GameHost.Run(() => job.GetNPCBounty.GetPlanet), "Planetscape");
            Touchdown();
            Phone(BURNER, ACTIVATE);
            GameHost.Frames(3);
            Assert.Equal(190, Cash());
            Assert.False(GameHost.Run(() => Globals.screenManager.GetScreenInStack("PhoneScreen")));
            Assert.Equal(SoundStatus.Playing, ring(job));
            Assert.Equal(SoundStatus.Stopped, ring(elsewhere));
            GameHost.Run(() => job.GetNPCBounty.StopBurnerPhone());
        }

        [Fact]
        public void AtMidnightAnExpiredJobChargesItsFeeWithAMessage()
        {
            NewRun();
            var jobs = GameHost.Run(() => Globals.bountyjobs.OrderBy(j => j.GetExpiration).ToArray());
            BountyJob expiring = jobs.First(), later = jobs.Last();
            Assert.True(later.GetExpiration > expiring.GetExpiration);
            GameHost.Run(() =>
            {
                foreach (var j in new[] { expiring, later }) { j.SetActive(); Globals.player.AddBountyjob(j); }
                Globals.date = expiring.GetExpiration;
                Globals.time = 1439;
            });
            GameHost.FramesUntil(() => Globals.time == 0, 40);

            Assert.Equal(expiring.GetExpiration + 1, GameHost.Run(() => Globals.date));
            Assert.Equal(200 - expiring.GetLatefee, Cash());
            Assert.Equal(new[] { later }, GameHost.Run(() => Globals.player.GetActiveBounties.ToArray()));
            Assert.Equal(new[] { string.Format("unread|BOUNTY STATION|Expired bounty: {0}. Penalty: {1} dollars.\n|{2}", expiring.GetName, expiring.GetLatefee, STACK_BOTTOM) },
                Messages());
        }

        [Fact]
        public void TextMessagesStackAndAClickOrTheDeleteKeyRemovesOne()
        {
            NewRun();
            GameHost.Run(() =>
            {
                foreach (var t in new[] { "A", "B", "C" })
                    Globals.player.GetMessenger.AddTextMessage(t, "text " + t, null, 0);
            });
            GameHost.Frames(2);
            Assert.Equal(new[] { "unread|A|text A|512", "unread|B|text B|568", "unread|C|text C|624" }, Messages());

            // One press, one message: the newest; the rest close up at the bottom.
            GameHost.Key("Delete");
            Assert.Equal(new[] { "unread|A|text A|568", "unread|B|text B|624" }, Messages());

            GameHost.Click(STACK_X, 568 + 20);
            GameHost.Frames(2);
            Assert.Equal(new[] { "unread|B|text B|624" }, Messages());
        }

        // ---------------------------------------------------------------- rules

        [Fact]
        public void MessagesWaitTheirDelayThenCallAndBountySpottedNoticesArriveAtOnce()
        {
            NewRun();
            GameHost.Run(() =>
            {
                var messenger = Globals.player.GetMessenger;
                messenger.AddMessage("LATER", "in ten seconds", null, 10);
                messenger.AddMessage("DATE", "in a minute", null, 60);
                messenger.AddMessage("DOG", "in a minute", null, 60);
                messenger.AddMessage("NOW", "at once", null, 0);
            });
            GameHost.Frames(2);
            Assert.Equal(new[] { "inactive", "inactive", "inactive", "calling" }, Messages().Select(m => m.Split('|')[0]));
            Assert.True(Ringing());

            // Only the call is answered, and it takes the bottom slot: the waiting ones hold no place.
            GameHost.Click(PHONE_X, PHONE_Y);
            Assert.Equal("unread|NOW|at once|" + STACK_BOTTOM, Messages()[3]);
            Assert.False(Ringing());

            // The Delete key leaves waiting and calling messages alone.
            Step(9000);
            GameHost.Key("Delete");
            Assert.Equal(new[] { "inactive", "inactive", "inactive" }, Messages().Select(m => m.Split('|')[0]));
            Step(1500);
            Assert.Equal("calling", Messages()[0].Split('|')[0]);
            Assert.True(Ringing());
            GameHost.Key("Delete");
            Assert.Equal(3, Messages().Length);

            // Spotting a bounty puts a notice up at once, without a call.
            var job = Sign();
            LandOn(GameHost.Run(() => job.GetNPCBounty.GetPlanet), "Planetscape");
            GameHost.Run(() =>
            {
                Globals.didContactTutorial = false;
                typeof(NPC_Bounty).GetField("hitpoints", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(job.GetNPCBounty, 20);
                job.GetNPCBounty.SetDiscovered();
            });
            GameHost.Frames(2);
            Assert.Equal("BOUNTY SPOTTED", GameHost.Run(() => GameHost.Field<Text>(Globals.player.GetHud, "infoText").DisplayedString));
            Assert.Equal("unread|BOUNTY STATION|To get backup assistance, open your phone and call a CONTACT.|" + STACK_BOTTOM, Messages().Last());
        }

        [Fact]
        public void AnAssociatesAppointmentRunsFromTheAnsweredCall()
        {
            NewRun();
            var job = Sign();
            var associate = GameHost.Run(() => job.GetAssociates[0]);
            Func<int[]> waiting = () => GameHost.Run(() => (int[])associate.GetWaitingTime.Clone());
            // Returns the game minute of the answer (the clock may tick during the click).
            Func<int> callAndAnswer = () =>
            {
                Phone(BOUNTIES, BOUNTIES, 633);
                ClosePhone();
                Step(6000);
                Assert.Equal("calling", Messages().Last().Split('|')[0]);
                int before = GameHost.Run(() => Globals.time);
                GameHost.Click(PHONE_X, PHONE_Y);
                int after = GameHost.Run(() => Globals.time);
                Assert.InRange(waiting()[0], before, after);
                return waiting()[0];
            };

            // The first reply gives the bounty's whereabouts and makes no appointment.
            Phone(BOUNTIES, BOUNTIES, 633);
            ClosePhone();
            Step(6000);
            GameHost.Click(PHONE_X, PHONE_Y);
            Assert.Equal(new[] { 0, 0 }, waiting());

            // The second one does, from the moment the call is answered (not when it is
            // dismissed), for 120 to 130 minutes.
            var answered = callAndAnswer();
            Assert.EndsWith("|You again? Stop bothering me.|" + STACK_BOTTOM, Messages().Last());
            var appointment = waiting();
            Assert.InRange(appointment[1] - answered, 120, 130);
            GameHost.Click(STACK_X, STACK_BOTTOM + 20);
            Assert.Equal(appointment, waiting());

            // Missed: the next call says so and makes a new appointment.
            GameHost.Run(() => Globals.time = appointment[1] + 1);
            Assert.True(callAndAnswer() > appointment[1]);
            Assert.EndsWith("|You flaked out on our appointment. RUDE.|" + STACK_BOTTOM, Messages().Last());

            // Kept: the associate is in the building and tells where the bounty is.
            var building = associate.GetLocation;
            LandOn(building.GetOwnerPlanet, "Planetscape");
            Touchdown();
            GameHost.Run(() =>
            {
                var planet = building.GetOwnerPlanet;
                var far = planet.GetPassableTiles.OrderBy(v => -Helpers.GetDistanceSquared(v.X, v.Y, building.GetTile.X, building.GetTile.Y)).First();
                foreach (var door in planet.GetEntities.Where(e => e != building && (e is Building || e.GetType().Name == "BountyStation")
                    && Helpers.GetDistance2D(e.GetPosition, building.GetPosition) <= 96).ToList())
                    door.SetPosition(far);
                Globals.player.SetPositionAbsolute(building.GetPosition);
            });
            GameHost.Frames(2);
            GameHost.Click(MIDX, ENTER_Y);
            Assert.Equal(1, GameHost.Run(() => associate.GetMeetingCount));
            var told = Messages().Last().Split('|');
            Assert.Equal(new[] { "unread", associate.GetName }, told.Take(2));
            Assert.Contains(GameHost.Run(() => job.GetName + " is on the " + job.GetNPCBounty.GetRegion + " region of planet " + job.GetNPCBounty.GetPlanet.GetName), told[2]);
        }
            // ---------------------------------------------------------------- contacts

        [Fact]
        public void APurchaseAtTheBarWithAHunterThereAddsAContactUpToFour()
        {
            NewRun();
            LandOn(GameHost.Run(() => Globals.universescape.GetEntities.OfType<GasStation>().Single()), "SpaceStation");
            GameHost.Frames(2);
            Func<bool> hunter = () => GameHost.Run(() => GameHost.Field<bool>(TopScreen(), "HunterInBar"));
            Assert.True(hunter());

            GameHost.Click(260, 500);
            GameHost.FramesUntil(() => GameHost.TopIs("Popup"), 30);
            var buddy = GameHost.Run(() => Globals.buddies.Single());
            Assert.Equal(190, Cash());
            Assert.Equal("NEW CONTACT", GameHost.Run(() => GameHost.Field<Text>(TopScreen(), "stringTitle").DisplayedString));
            Assert.Contains("Bounty hunter \"" + buddy.GetName + "\"", GameHost.Run(() => GameHost.Field<Text>(TopScreen(), "stringText").DisplayedString));
            GameHost.Key("Return");
            GameHost.FramesUntil(() => GameHost.TopIs("SpaceStation"), 30);

            // The next hunter comes only after another bounty is done.
            Assert.False(hunter());
            GameHost.Click(260, 550);
            Assert.Equal(1, GameHost.Run(() => Globals.buddies.Count));
            GameHost.Run(() => Globals.player.BountiesCompleted++);
            GameHost.Frames(2);
            Assert.True(hunter());

            // With four contacts no hunter comes, whatever is bought.
            GameHost.Run(() => { for (int i = 0; i < 3; i++) Globals.buddies.Add(new NPC_Buddy()); });
            GameHost.Frames(2);
            Assert.False(hunter());
            GameHost.Click(260, 500);
            GameHost.Frames(3);
            Assert.Equal(4, GameHost.Run(() => Globals.buddies.Count));
            Assert.True(GameHost.Run(() => GameHost.TopIs("SpaceStation")));
        }

        [Fact]
        public void EachActionOnTheSecondContactActsOnTheSecond()
        {
            NewRun();
            var second = GameHost.Run(() =>
            {
                var first = new NPC_Buddy();
                var other = new NPC_Buddy();
                while (other.GetName == first.GetName)
                    other = new NPC_Buddy();
                Globals.buddies.Add(first);
                Globals.buddies.Add(other);
                Globals.ship.fuelAmount = 50;
                return other;
            });
            for (int action = 0; action < 4; action++)
            {
                Phone(CONTACTS, 548);
                Assert.StartsWith(second.GetName + "\n  HISTORY: 0\n  ASSISTS: 0", PhoneText());
                GameHost.Click(PX, 578 + action * 30);
                GameHost.FramesUntil(() => !Globals.screenManager.GetScreenInStack("PhoneScreen"), 30);
            }

            // GET FUEL and ASK FOR ASSIST (out in space) answer within 20 seconds, the dog within
            // 10 and the date within 60; all of them from the second contact.
            Step(21000);
            Assert.Equal(150, GameHost.Run(() => Globals.ship.fuelAmount));
            Step(40000);
            var replies = Messages().Select(m => m.Split('|')).ToArray();
            Assert.Equal(4, replies.Length);
            Assert.All(replies, r => Assert.Equal(new[] { "calling", second.GetName }, r.Take(2)));
            Assert.Contains(replies, r => r[2] == "Sent you 100 fuel. You owe me one.");
            Assert.Contains(replies, r => r[2] == "Can't find you out in space. Call me when you're on a planet.");
        }

        [Fact]
        public void AnAssistingBuddyComesToThePlanetAndItsShipFightsTheEscapedBounty()
        {
            NewRun();
            var job = Sign();
            var buddy = GameHost.Run(() => { Globals.buddies.Add(new NPC_Buddy()); return Globals.buddies[0]; });
            var planet = GameHost.Run(() => job.GetNPCBounty.GetPlanet);
            LandOn(planet, "Planetscape");
            Phone(CONTACTS, 518, 578);
            GameHost.FramesUntil(() => !Globals.screenManager.GetScreenInStack("PhoneScreen"), 30);
            Step(21000);
            Assert.True(GameHost.Run(() => planet.GetEntities.Contains(buddy)));
            Assert.Equal(1, buddy.assists);
            Assert.Equal(string.Format("calling|{0}|I'm on {1}. If the target blasts off, I'm right behind you.|0", buddy.GetName, planet.GetName), Messages().Single());

            // The bounty runs for a parked ship (one is put in its reach); BLAST OFF sends its ship and the buddy's after it.
            GameHost.Run(() =>
            {
                var tile = job.GetNPCBounty.GetTile;
                var parked = new ParkedShip();
                parked.SetPosition(planet.GetPassableTiles.OrderBy(v => Math.Abs(v.X - tile.X) + Math.Abs(v.Y - tile.Y))
                    .First(v => PathFinder.FindPathCost(tile.X, tile.Y, v.X, v.Y, false) > 0));
                planet.AddEntity(parked);
                job.GetNPCBounty.TakeDamage();
            });
            Assert.True(GameHost.Run(() => job.GetNPCBounty.ShouldSpawnBountyShip));
            GameHost.Click(BLASTOFF_X, SHIP_Y);
            GameHost.FramesUntil(() => GameHost.TopIs("Universescape"), 40);
            var baddie = GameHost.Run(() => Globals.universescape.GetEntities.OfType<NPC_Ship_Baddie>().Single());
            Assert.Same(buddy, baddie.ownerNPCBuddy);
            var buddyShip = GameHost.Run(() => Globals.universescape.GetEntities.OfType<NPC_Ship_Buddy>().Single());

            // A target that something else shot down is dropped for the next hostile.
            GameHost.Run(() =>
            {
                var decoy = new NPC_Ship_Baddie(null);
                typeof(NPC_Ship_Buddy).GetField("targetEnt", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(buddyShip, decoy);
                decoy.TakeDamage(decoy.GetHitPoints);
            });
            GameHost.FramesUntil(() => GameHost.Field<BaseEntity>(buddyShip, "targetEnt") == baddie, 30);

            // The buddy's laser finishes it, and the buddy's thanks arrive at once.
            GameHost.Run(() => baddie.TakeDamage(baddie.GetHitPoints - 2));
            GameHost.FramesUntil(() => baddie.GetHitPoints <= 0, 150);
            GameHost.Frames(2);
            var thanks = Messages().Last().Split('|');
            Assert.Equal(new[] { "unread", buddy.GetName }, thanks.Take(2));
            Assert.StartsWith("Well, I captured that ", thanks[2]);
            Assert.True(GameHost.Run(() => job.GetReadyToBeClaimed));
        }

        [Fact]
        public void ABuddyTakesOneRequestOfEachKindAtATime()
        {
            NewRun();
            var buddy = GameHost.Run(() =>
            {
                var b = new NPC_Buddy();
                Globals.buddies.Add(b);
                Globals.ship.fuelAmount = Globals.ship.GetMaxFuel - 30;
                b.OnClickFuel();
                b.OnClickFuel();
                b.OnClickAssist();
                return b;
            });
            Step(9500);
            Assert.Empty(Messages());
            GameHost.Run(() => buddy.OnClickAssist());
            Step(11000);

            // One delivery, up to the tank's size; one answer to the assist.
            Assert.Equal(GameHost.Run(() => Globals.ship.GetMaxFuel), GameHost.Run(() => Globals.ship.fuelAmount));
            Assert.Equal(2, Messages().Length);

            // Both requests are over, so each can be made again.
            GameHost.Run(() => { buddy.OnClickFuel(); buddy.OnClickAssist(); });
            Step(21000);
            Assert.Equal(4, Messages().Length);
            Assert.Equal(2, Messages().Count(m => m.Contains("|Can't find you out in space.")));
        }
    }
}
