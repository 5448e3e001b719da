/*
 * Full-screen station menu where the player spends cash on healing, fuel, engine and fuel-leak
 * repairs, and food or drink at the bar. Each click handler checks cash and need, charges, plays a
 * sound and changes Globals.player or Globals.ship directly. UpdateInput polls the buttons,
 * relabels the bar items for happy hour and decides whether a bounty hunter is in the bar; buying
 * beer or ramen while one is there adds a new NPC_Buddy contact. Leaving puts the ship back at the
 * position given to the constructor.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;
//=============================================================================
// SpaceStation.cs - space station services and bar
//=============================================================================
using SFML.Audio;
namespace bounty1
{
    public class SpaceStation : Screen
    {
        /// <summary>
        /// Clinic, gas, and beer and ramen outside happy hour all charge this value of 10.
        /// </summary>
        const int CLINIC_COST = 10;
        const int ENGINEREPAIR_COST = 20;
        const int FUELREPAIR_COST = 20;
        Text title;
        Text subtitle;
        Text hunterText;
        List<MenuButton> buttons;
        Vector2f position;
        Text happyhourText;
        /// <summary>
        /// Recomputed on every UpdateInput; read by the bar purchases and by Draw2D.
        /// </summary>
        bool HunterInBar = false;
        public SpaceStation(Vector2f _position)
        {
            position = _position;
            title = new Text("THE BORN LOSER", TextManager.GetFont(Fonts.thin), 64);
            title.Color = Color.White;
            title.Position = new Vector2f(50, 30);

            subtitle = new Text("\"DROWN YOUR PROBLEMS HERE\"", TextManager.GetFont(Fonts.thin), 34);
            subtitle.Color = Color.White;
            subtitle.Position = new Vector2f(50, 95);
            subtitle.Style = Text.Styles.Italic;


            // The order of the Add calls matters: UpdateInput relabels buttons[5] and buttons[6],
            // which are the beer and ramen buttons added below.
            buttons = new List<MenuButton>();

            // DONE sits in the bottom-right corner, positioned from the window size at
            // construction time.
            MenuButton button = new MenuButton((int)Globals.screenManager.App.Size.X - 100,
                (int)Globals.screenManager.App.Size.Y - 50, 100, 45, OnClickExit);
            button.SetName("DONE");
            buttons.Add(button);

            MenuButton button2 = new MenuButton(260, 200, 480, 100, OnClickClinic);
            button2.SetName("CLINIC ($10 PER INJURY)");
            buttons.Add(button2);
            MenuButton button3 = new MenuButton(260, 300, 480, 40, OnClickGas);
            button3.SetName("GAS ($10 / 100 GALLONS)");
            buttons.Add(button3);
            MenuButton button4 = new MenuButton(260, 350, 480, 40, OnClickRepairEngine);
            button4.SetName("ENGINE REPAIR ($20 PER REPAIR)");
            buttons.Add(button4);
            MenuButton button5 = new MenuButton(260, 400, 480, 40, OnClickRepairFuel);
            button5.SetName("REPAIR ALL FUEL LEAKS ($20)");
            buttons.Add(button5);

            happyhourText = new Text("TEDDY'S HAPPY HOUR: 5:00PM - 7:00PM", TextManager.GetFont(Fonts.Default), 20);
            happyhourText.Color = Color.White;
            happyhourText.Position = new Vector2f(20, 450);


            MenuButton button6 = new MenuButton(260, 500, 480, 40, OnClickBeer);
            button6.SetName("SPACE BEER ($10)");
            buttons.Add(button6); 
            
            MenuButton button7 = new MenuButton(260, 550, 480, 40, OnClickRamen);
            button7.SetName("SPACE RAMEN ($10)");
            buttons.Add(button7);
            hunterText = new Text("A BOUNTY HUNTER is at the bar.", 
                TextManager.GetFont(Fonts.bold), 36);
            hunterText.Position = new Vector2f(20, 590);
        }
        /// <summary>
        /// Costs 10, or 5 when the hour parsed from Globals.time is 17 or 18; with too little cash
        /// nothing happens.
        /// </summary>
        void OnClickBeer(object sender, EventArgs e)
        {
            int cost = CLINIC_COST;
            int hour = Helpers.ParseTimeHour(Globals.time);
            if(hour >= 17 && hour <= 18)
            {
                cost = 5;
            }
            if(Globals.player.cash < cost)
                return;
            AudioManager.PlaySound("cashregister");
            Globals.player.cash -= cost;
            CheckHunterInBar();
        }

        /// <summary>
        /// Adds one buddy per purchase while a hunter is present; storing the current bounty count
        /// makes UpdateInput clear HunterInBar until another bounty is completed, since at least
        /// one buddy now exists.
        /// </summary>
        void CheckHunterInBar()
        {
            if(HunterInBar == false)
                return;
            AudioManager.PlaySound("warble");
            NPC_Buddy buddy = new NPC_Buddy();
            
            Globals.buddies.Add(buddy);
            string notify = string.Format("You made a new friend!\n\nBounty hunter \"{0}\"\nis now in your phone's contact list.", buddy.GetName);
            Popup pop = new Popup("NEW CONTACT", notify);
            Screenmanager.AddScreen(pop);
            Globals.spaceStationLastBountyCount = Globals.player.BountiesCompleted;
        }
        /// <summary>
        /// Same pricing and hunter check as OnClickBeer.
        /// </summary>
        void OnClickRamen(object sender, EventArgs e)
        {
             int cost = CLINIC_COST;
            int hour = Helpers.ParseTimeHour(Globals.time);
            if(hour >= 17 && hour <= 18)
            {
                cost = 5;
            }
            if(Globals.player.cash < cost)
                return;
            AudioManager.PlaySound("cashregister");
            Globals.player.cash -= cost;
            CheckHunterInBar();
        }
        /// <summary>
        /// One flat charge removes every fuel leak, and the charge is taken only if at least one
        /// leak was found.
        /// </summary>
        void OnClickRepairFuel(object sender, EventArgs e)
        {
            if(Globals.player.cash < FUELREPAIR_COST)
                return;
            if(Globals.ship.shipDamages.Count <= 0)
                return; // no damage to be healed
            int count = 0;
            // Iterating from the end keeps RemoveAt from shifting entries that have not been
            // checked yet.
            for(int i = Globals.ship.shipDamages.Count - 1; i >= 0; i--)
            {
                switch(Globals.ship.shipDamages[i].GetDamageType)
                {
                    case ShipDamage.ShipDamageType.fuelLeak:
                    {
                        count++;
                        Globals.ship.shipDamages.RemoveAt(i);
                        break;
                    }
                    default:
                        break;
                }
            }
            if(count > 0)
            {
                AudioManager.PlaySound("drill");
                Globals.player.cash -= FUELREPAIR_COST;
                Globals.player.GetHud.UpdateShipStatus(Globals.ship.shipDamages.ToArray());
            }
        }
        /// <summary>
        /// Removes one acceleration damage per click; the loop keeps going after a match, so
        /// foundIndex ends at the last one, and two such damages take two clicks and two charges.
        /// </summary>
        void OnClickRepairEngine(object sender, EventArgs e)
        {
            if(Globals.player.cash < ENGINEREPAIR_COST)
                return;
            if(Globals.ship.shipDamages.Count <= 0)
                return; // no damage to be healed
            int foundIndex = -1;
            for(int i = 0; i < Globals.ship.shipDamages.Count; i++)
            {
                switch(Globals.ship.shipDamages[i].GetDamageType)
                {
                    case ShipDamage.ShipDamageType.acceleration:
                    {
                        foundIndex = i;
                        break;
                    }
                    default:
                        break;
                }
            }
            if(foundIndex < 0)
                return;
            AudioManager.PlaySound("drill");
            Globals.player.cash -= ENGINEREPAIR_COST;
            Globals.ship.shipDamages.RemoveAt(foundIndex);
            Globals.player.GetHud.UpdateShipStatus(Globals.ship.shipDamages.ToArray());
        }
        /// <summary>
        /// Adds 100 fuel for 10 cash, capped at GetMaxFuel: 450 fuel becomes 550, then 500, still
        /// at the full cost of 10. A full tank is refused without any charge.
        /// </summary>
        void OnClickGas(object sender, EventArgs e)
        {
            if(Globals.player.cash < CLINIC_COST)
                return;
            if(Globals.ship.fuelAmount >= Globals.ship.GetMaxFuel)
                return;
            Globals.player.cash -= CLINIC_COST;
            AudioManager.PlaySound("cashregister");
            Globals.ship.fuelAmount+= 100;
            Globals.ship.fuelAmount = Math.Min(Globals.ship.GetMaxFuel, Globals.ship.fuelAmount);
        }
        /// <summary>
        /// Heals one injury for 10 cash; does nothing when there are no injuries or too little
        /// cash.
        /// </summary>
        void OnClickClinic(object sender, EventArgs e)
        {
            if(Globals.player.GetInjuryCount <= 0)
                return;
            if(Globals.player.cash < CLINIC_COST)
                return;
            AudioManager.PlaySound("cashregister");
            Globals.player.HealDamage(1);
            Globals.player.cash -= CLINIC_COST;
        }
        /// <summary>
        /// Returns the ship to the station position passed to the constructor.
        /// </summary>
        void OnClickExit(object sender, EventArgs e)
        {
            ExitScreen();
            Globals.ship.SetPositionAbsolute(position);
        }
        public override void UpdateInput(int elapsedTime)
        {
            for(int i = 0; i < buttons.Count; i++)
            {
                buttons[i].UpdateInput(elapsedTime);
            }
            // Happy hour is the hour values 17 and 18, matching the 5:00PM to 7:00PM label and the
            // prices in OnClickBeer and OnClickRamen.
            int hour = Helpers.ParseTimeHour(Globals.time);
            if(hour >= 17 && hour <= 18)
            {
                happyhourText.DisplayedString = "TEDDY'S HAPPY HOUR: 5:00PM - 7:00PM (NOW!)";
                buttons[5].SetName("HAPPY HOUR SPACE BEER ($5)");
                buttons[6].SetName("HAPPY HOUR SPACE RAMEN ($5)");
            }
            else
            {
                happyhourText.DisplayedString = "TEDDY'S HAPPY HOUR: 5:00PM - 7:00PM";
                buttons[5].SetName("SPACE BEER ($10)");
                buttons[6].SetName("SPACE RAMEN ($10)");
            }
            // At four buddies no hunter appears; below that, one appears when no buddy exists yet
            // or when a bounty has been completed since the last recruit.
            if(Globals.buddies.Count < 4) // can only make up to 4 buddies
            {
                if(Globals.player.BountiesCompleted > Globals.spaceStationLastBountyCount
                || Globals.buddies.Count <= 0) 
                {
                    HunterInBar = true;
                }
                else
                {
                    HunterInBar = false;
                }
            }
            else
            {
                HunterInBar = false;
            }
        }
        public override void Draw2D(int elapsedTime)
        {
            DrawManager.DrawFill(new Color(90, 130, 180), 1.0f);
            DrawManager.Draw(title);
            DrawManager.Draw(subtitle);
            DrawManager.Draw(happyhourText);
            Globals.player.GetHud.Draw();
            Globals.player.GetMessenger.Draw();

            for(int i = 0; i < buttons.Count; i++)
            {
                buttons[i].Draw();
            }
            if(HunterInBar == true)
            {
                // The hunter line pulses in size around 35 each frame.
                hunterText.CharacterSize = (uint)(35 + Helpers.Pulse(2f, 4f));
                DrawManager.Draw(hunterText);
            }
        }
    }
}
