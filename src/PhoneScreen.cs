/*
 * A phone overlay that slides up from the bottom of the window and walks the player through a
 * small menu tree: active bounties and their associates, the burner blast, and contacts with their
 * actions. phoneState records the current page. Each OnClick handler changes page by activating,
 * rebuilding or clearing button lists, and OnClickBack maps each state to the handler of its
 * parent page. Update slides the housing with the screen's Transition value and moves the
 * main-menu, bounty, burner and back buttons every frame. UpdateInput polls every list and closes
 * the phone on a click outside it. Leaf actions send messages or call into buddy and bounty
 * objects, then exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    class PhoneScreen : Screen
    {
        /// <summary>
        /// The housing is 250 by 300. The display inside it is SCREENWIDTH by PHONE_HEIGHT -
        /// MARGIN, which is 210 by 260, inset by MARGIN / 2 = 20 on every side.
        /// </summary>
        private const int PHONE_HEIGHT = 300;
        private const int PHONE_WIDTH = 250;

        private const int MARGIN = 40;
        private const int SCREENWIDTH = 210;
        private const int BUTTONHEIGHT = 30;
        /// <summary>
        /// Pixels from the window's left edge to the housing's left edge.
        /// </summary>
        private const int MARGIN_LEFT = 90;
        /// <summary>
        /// Bounds passed to Helpers.RandInt as the delay for associates' replies; the contact
        /// actions use their own ranges.
        /// </summary>
        private const int RETURNCALL_MINTIME = 3;
        private const int RETURNCALL_MAXTIME = 5;
        private const int BURNER_COST = 10; // cost to blast people

        private enum PhoneStates
        {
            mainmenu,
            activebounties,
            bountyinfo,
            associateInfo,
            burnerScreen,
            contactScreen,
            contactInfoScreen
        }
        /// <summary>
        /// OnClickBack branches on this value, and the contact handlers restart clickTimer only
        /// when it changes.
        /// </summary>
        private PhoneStates phoneState;

        private RectangleShape phoneHousing;
        private RectangleShape phoneScreen;

        /// <summary>
        /// The three main-menu buttons are created once in the constructor, and OnClickMainMenu
        /// relabels indexes 0 and 2 by that order.
        /// </summary>
        private List<PhoneButton> mainmenubuttons;
        /// <summary>
        /// One button per active bounty, with the bounty's index in parameter1.
        /// </summary>
        private List<PhoneButton> bountybuttons;
        /// <summary>
        /// One button per associate of the open bounty, with the bounty index in parameter1 and the
        /// associate index in parameter2.
        /// </summary>
        private List<PhoneButton> associateButtons;
        private List<PhoneButton> contactButtons;
        private List<PhoneButton> contactInfoButtons;

        private PhoneButton burnerButton;
        private PhoneButton backbutton;

        private SFML.Graphics.Text infotext;
        /// <summary>
        /// Index of the bounty last opened by OnClickBounty, kept so Back from an associate page
        /// can reopen it.
        /// </summary>
        private int currentBountyIdx;
        /// <summary>
        /// In milliseconds. Update subtracts elapsed time every frame, so the value drifts below
        /// zero when idle; the contact handlers set it to 200 on entering their page and ignore
        /// clicks while it stays above zero.
        /// </summary>
        private int clickTimer;

        public PhoneScreen()
        {
            phoneHousing = new RectangleShape(new Vector2f(PHONE_WIDTH, PHONE_HEIGHT));
            // Starts at the fully open height; Update overwrites the position every frame.
            phoneHousing.Position = new Vector2f(MARGIN_LEFT,
                (int)Globals.screenManager.App.Size.Y - PHONE_HEIGHT);
            phoneHousing.FillColor = new Color(64, 64, 64);
            phoneHousing.OutlineColor = Color.Black;
            phoneHousing.OutlineThickness = 8;
            phoneScreen = new RectangleShape(new Vector2f(SCREENWIDTH, PHONE_HEIGHT - MARGIN));
            phoneScreen.FillColor = new Color(180, 210, 160);
            phoneScreen.OutlineColor = new Color(100, 192, 110);
            phoneScreen.OutlineThickness = 4;

            mainmenubuttons = new List<PhoneButton>();
            PhoneButton btn1  = new PhoneButton(0, 0, SCREENWIDTH, BUTTONHEIGHT, OnClickBounties);
            btn1.SetName("ACTIVE BOUNTIES");
            mainmenubuttons.Add(btn1);

            PhoneButton btn2 = new PhoneButton(0, 0, SCREENWIDTH, BUTTONHEIGHT, OnClickBurner);
            btn2.SetName("BURNER BLAST");
            mainmenubuttons.Add(btn2);

            PhoneButton btn3 = new PhoneButton(0, 0, SCREENWIDTH, BUTTONHEIGHT, OnClickContacts);
            btn3.SetName("CONTACTS");
            mainmenubuttons.Add(btn3);

            bountybuttons = new List<PhoneButton>();

            infotext = new SFML.Graphics.Text(string.Empty, TextManager.GetFont(Fonts.petme), 20);
            infotext.Color = new Color(80, 110, 80);


            backbutton = new PhoneButton(0, 0, SCREENWIDTH, BUTTONHEIGHT, OnClickBack);
            backbutton.SetName("BACK");
            backbutton.active = false;

            burnerButton = new PhoneButton(0, 0, SCREENWIDTH, BUTTONHEIGHT, OnClickBurnerActivate);
            burnerButton.SetName("ACTIVATE ($" + BURNER_COST.ToString() + ")");
            burnerButton.active = false;

            contactButtons = new List<PhoneButton>();
            associateButtons = new List<PhoneButton>();
            contactInfoButtons = new List<PhoneButton>();

            // The constructor ends on the main menu, so the three buttons are active and their
            // labels carry counts.
            OnClickMainMenu(null, null);
        }

        private void ClearEverything()
        {
            // Resets the text, the burner and back buttons, both contact lists and the main-menu
            // buttons; bountybuttons and associateButtons are left for the callers that clear
            // them.
            infotext.DisplayedString = string.Empty;

            burnerButton.active = false;
            backbutton.active = false;

            contactButtons.Clear();
            contactInfoButtons.Clear();
            for (int i = 0; i < mainmenubuttons.Count; ++i)
            {
                mainmenubuttons[i].active = false;
            }
        }


        private void OnClickContacts(object sender, System.EventArgs e)
        {
            // For 200 ms after a contact page opens, this handler does nothing. That includes
            // OnClickBack's call here, so Back pressed right after opening a contact has no effect
            // until the timer runs out.
            if (clickTimer > 0)
                return;
            if (phoneState != PhoneStates.contactScreen)
            {
                clickTimer = 200;
                phoneState = PhoneStates.contactScreen;
            }

            ClearEverything();
            backbutton.active = true;

            contactButtons.Clear();
            // One button per buddy, spaced 30 pixels apart from one BUTTONHEIGHT below the
            // display's top, e.g. the third buddy (i = 2) lands at top + 90. The positions are
            // fixed from the display's position at this moment, because Update never moves these
            // buttons.
            for (int i = 0; i < Globals.buddies.Count; ++i)
            {
                PhoneButton btn = new PhoneButton(0, 0, SCREENWIDTH, BUTTONHEIGHT, OnClickContactInfo);
                btn.SetName(Globals.buddies[i].GetName);
                btn.SetPosition((int)(phoneScreen.Position.X + phoneScreen.Size.X / 2),
                    (int)phoneScreen.Position.Y + BUTTONHEIGHT + i * BUTTONHEIGHT);
                // The buddy index that OnClickContactInfo reads back.
                btn.parameter1 = i;
                contactButtons.Add(btn);
            }
        }

        private void OnClickContactInfo(object sender, System.EventArgs e)
        {
            if (clickTimer > 0)
                return;
            if (phoneState != PhoneStates.contactInfoScreen)
            {
                clickTimer = 200;
                phoneState = PhoneStates.contactInfoScreen;
            }

            ClearEverything();
            backbutton.active = true;

            // sender is always a contact-list button; its parameter1 holds the index into
            // Globals.buddies.
            int idx = ((PhoneButton)sender).parameter1;

            // Shows the buddy's name and, indented below it, their history and assist values.
            infotext.DisplayedString = string.Format("{0}\n  HISTORY: {1}\n  ASSISTS: {2}",
                Globals.buddies[idx].GetName, Globals.buddies[idx].history, Globals.buddies[idx].assists);

            // Each action button carries the same buddy index in parameter1 for its handler.
            PhoneButton btnAssist = new PhoneButton(0, 0, SCREENWIDTH, BUTTONHEIGHT, OnClickAssist);
            btnAssist.SetName("ASK FOR ASSIST");
            btnAssist.parameter1 = idx;
            // The four action buttons stack at 90, 120, 150 and 180 pixels below the screen top,
            // one BUTTONHEIGHT apart.
            btnAssist.SetPosition((int)(phoneScreen.Position.X + phoneScreen.Size.X / 2)
                    , (int)phoneScreen.Position.Y + 90);
            PhoneButton btnDate = new PhoneButton(0, 0, SCREENWIDTH, BUTTONHEIGHT, OnClickDate);
            btnDate.SetName("GO OUT ON DATE");
            btnDate.parameter1 = idx;
            btnDate.SetPosition((int)(phoneScreen.Position.X + phoneScreen.Size.X / 2)
                    , (int)phoneScreen.Position.Y + 90 + BUTTONHEIGHT);
            PhoneButton btnFuel = new PhoneButton(0, 0, SCREENWIDTH, BUTTONHEIGHT, OnClickFuel);
            btnFuel.SetName("GET FUEL");
            btnFuel.parameter1 = idx;
            btnFuel.SetPosition((int)(phoneScreen.Position.X + phoneScreen.Size.X / 2)
                    , (int)phoneScreen.Position.Y + 90 + BUTTONHEIGHT * 2);
            PhoneButton btnDog = new PhoneButton(0, 0, SCREENWIDTH, BUTTONHEIGHT, OnClickDog);
            btnDog.SetName("GET RANDOM DOG");
            btnDog.parameter1 = idx;
            btnDog.SetPosition((int)(phoneScreen.Position.X + phoneScreen.Size.X / 2)
                    , (int)phoneScreen.Position.Y + 90 + BUTTONHEIGHT * 3);

            contactInfoButtons.Add(btnAssist);
            contactInfoButtons.Add(btnDate);
            contactInfoButtons.Add(btnFuel);
            contactInfoButtons.Add(btnDog);
        }

        private void OnClickAssist(object sender, System.EventArgs e)
        {
            if (clickTimer > 0)
                return;

            // Assist and Fuel hand the work to the buddy object; Date and Dog only queue a message
            // from that buddy. All four then close the phone.
            int idx = ((PhoneButton)sender).parameter1;
            Globals.buddies[idx].OnClickAssist();
            ExitScreen();
        }
        private void OnClickDate(object sender, System.EventArgs e)
        {
            if (clickTimer > 0)
                return;

            int idx = ((PhoneButton)sender).parameter1;
            string name = Globals.buddies[idx].GetName;
            // A date always gets a reply drawn from the "date_decline" list, delayed by
            // RandInt(30, 60).
            string message = Globals.nameGenerator.GetName("date_decline");
            Globals.player.GetMessenger.AddMessage(name, message, null, Helpers.RandInt(30, 60));
            ExitScreen();
        }
        private void OnClickFuel(object sender, System.EventArgs e)
        {
            if (clickTimer > 0)
                return;

            int idx = ((PhoneButton)sender).parameter1;
            Globals.buddies[idx].OnClickFuel();
            ExitScreen();
        }
        private void OnClickDog(object sender, System.EventArgs e)
        {
            if (clickTimer > 0)
                return;

            int idx = ((PhoneButton)sender).parameter1;
            string name = Globals.buddies[idx].GetName;
            // The dog reply is a generated name followed by a period, with the shorter delay
            // RandInt(5, 10).
            string dog = string.Format("{0}.", Globals.nameGenerator.GetName("dog"));
            Globals.player.GetMessenger.AddMessage(name, dog, null, Helpers.RandInt(5, 10));
            ExitScreen();
        }

        private void OnClickBurner(object sender, System.EventArgs e)
        {
            // Unlike the contact handlers, this one ignores clickTimer; it just shows the
            // description page with the activate and back buttons.
            ClearEverything();
            phoneState = PhoneStates.burnerScreen;
            burnerButton.active = true;
            infotext.DisplayedString = "BURNER BLAST\n\nHACKS BOUNTY TARGET\nPHONE. PLAYS THEIR\nRINGTONE LOUDLY.\n\nUSE TO LOCATE BOUNTY\nTARGET IN CROWDS.";
            backbutton.active = true;
        }

        private void OnClickBurnerActivate(object sender, System.EventArgs e)
        {
            // Four checks come first: enough cash, a planetscape that has a planet, and a
            // Planetscape screen on the stack. Any failure returns before money is taken, and the
            // phone stays open.
            if (Globals.player.cash < BURNER_COST)
                return;
            if (Globals.planetscape == null)
                return;
            if (Globals.planetscape.GetPlanet == null)
                return;
            if (!Screenmanager.GetScreenInStack("Planetscape"))
                return;

            // The cost is charged once per activation even when no bounty matches, e.g. 25 cash
            // becomes 15 with no target on this planet.
            Globals.player.cash -= BURNER_COST;
            for (int i = 0; i < Globals.player.GetActiveBounties.Count; ++i)
            {
                // Bounties without an NPC are skipped. Every NPC on the current planet gets its
                // burner phone set off, not just the first.
                if (Globals.player.GetActiveBounties[i].GetNPCBounty == null)
                    continue;
                if (Globals.player.GetActiveBounties[i].GetNPCBounty.GetPlanet == Globals.planetscape.GetPlanet)
                {
                    Globals.player.GetActiveBounties[i].GetNPCBounty.ActivateBurnerPhone();
                }
            }
            ExitScreen();
        }

        private void OnClickBack(object sender, System.EventArgs e)
        {
            // Back goes up one level per state. From associateInfo, a dummy button carrying
            // currentBountyIdx is used to reopen the same bounty. mainmenu has no branch, since the
            // back button is inactive on the main menu.
            if (phoneState == PhoneStates.bountyinfo)
            {
                OnClickBounties(null, null);
                return;
            }
            if (phoneState == PhoneStates.activebounties)
            {
                OnClickMainMenu(null, null);
                return;
            }
            if (phoneState == PhoneStates.burnerScreen)
            {
                OnClickMainMenu(null, null);
				return;
            }
            if (phoneState == PhoneStates.associateInfo)
            {
                PhoneButton butt = new PhoneButton(0, 0, 0, 0, null);
                butt.parameter1 = currentBountyIdx;
                OnClickBounty(butt, null);
                return;
            }
            if (phoneState == PhoneStates.contactScreen)
            {
                OnClickMainMenu(null, null);
                return;
            }
            if (phoneState == PhoneStates.contactInfoScreen)
            {
                OnClickContacts(null, null);
                return;
            }
        }


        private void OnClickBounty(object sender, System.EventArgs e)
        {
            // Rejects null and anything whose runtime type is not exactly PhoneButton, so a
            // subclass of PhoneButton would also be turned away.
            if (sender == null)
                return;
            if (sender.GetType() != typeof(PhoneButton))
                return;

            backbutton.active = true;
            phoneState = PhoneStates.bountyinfo;
            int idx = ((PhoneButton)sender).parameter1;
            // Saved for OnClickBack on the associate page.
            currentBountyIdx = idx;

            // Shows the name, the bounty, the expiration parsed with Globals.DEFAULTYEAR and the
            // late fee, then a heading above the associate buttons.
            infotext.DisplayedString = string.Format("{0}\nBOUNTY: ${1}\nEXPIRE: {2}\nFAIL FEE: ${3}\n\nKNOWN ASSOCIATES:",
                Globals.player.GetActiveBounties[idx].GetName,
                Globals.player.GetActiveBounties[idx].GetBounty,
                Helpers.ParseDate(Globals.player.GetActiveBounties[idx].GetExpiration, Globals.DEFAULTYEAR),
                Globals.player.GetActiveBounties[idx].GetLatefee);

            // The bounty list is only deactivated here, not cleared; going Back runs
            // OnClickBounties, which rebuilds it.
            for (int i = 0; i < bountybuttons.Count; ++i)
            {
                bountybuttons[i].active = false;
            }
            associateButtons.Clear();
            for (int i = 0; i < Globals.player.GetActiveBounties[idx].GetAssociates.Length; ++i)
            {
                PhoneButton btn = new PhoneButton(0, 0, SCREENWIDTH, BUTTONHEIGHT, OnClickAssociate);
                btn.SetName(Globals.player.GetActiveBounties[idx].GetAssociates[i].GetName);
                btn.SetPosition((int)(phoneScreen.Position.X + phoneScreen.Size.X / 2)
                    , (int)phoneScreen.Position.Y + 145 + i * BUTTONHEIGHT);
                btn.parameter1 = idx;
                btn.parameter2 = i;
                associateButtons.Add(btn);
            }
        }

        private void OnClickAssociate(object sender, System.EventArgs e)
        {
            // This handler ignores clickTimer and leaves the back button as it was, active from
            // the bounty page.
            phoneState = PhoneStates.associateInfo;

            int idx = ((PhoneButton)sender).parameter1;
            int idx2 = ((PhoneButton)sender).parameter2;

            // Clearing associateButtons leaves only the reply text and Back on this page.
            associateButtons.Clear();

            infotext.DisplayedString = string.Format("{0}\n\nMESSAGE LEFT.\nEXPECT REPLY SOON.", Globals.player.GetActiveBounties[idx].GetAssociates[idx2].GetName);

            int timesContacted = Globals.player.GetActiveBounties[idx].GetAssociates[idx2].GetContacted;
            // The reply depends on the contact count from before this call. A first contact (count
            // 0 or below) either denies knowing the target's whereabouts when the target is on the
            // run, or gives the target's region and planet. After that, the missed-meeting reply
            // applies when GetMeetingCount is 0 or below and GetWaitingTime[1] is above zero but
            // below Globals.time. Otherwise a count of 1 gets a warning, and anything higher gets
            // "STOP CALLING ME!".
            if (timesContacted <=0 && Globals.player.GetActiveBounties[idx].IsOnTheRun == true)
            {
                string name = Globals.player.GetActiveBounties[idx].GetAssociates[idx2].GetName;
                string message = string.Format("I know {0}. I have no idea where that {1} is.", Globals.player.GetActiveBounties[idx].GetName, Globals.nameGenerator.GetName("slang"));
                Globals.player.GetMessenger.AddMessage(name, message, null, Helpers.RandInt(RETURNCALL_MINTIME, RETURNCALL_MAXTIME));
            }
            else if (timesContacted <= 0)
            {
                string name = Globals.player.GetActiveBounties[idx].GetAssociates[idx2].GetName;
                string message = string.Format("I know {0}. That {1} is on the {2} region of planet {3}.",
                    Globals.player.GetActiveBounties[idx].GetName,
                    Globals.nameGenerator.GetName("slang"),
                    Globals.player.GetActiveBounties[idx].GetNPCBounty.GetRegion,
                    Globals.player.GetActiveBounties[idx].GetNPCBounty.GetPlanet.GetName);
                Globals.player.GetMessenger.AddMessage(name, message, null, Helpers.RandInt(RETURNCALL_MINTIME, RETURNCALL_MAXTIME));
            }
            else if (Globals.player.GetActiveBounties[idx].GetAssociates[idx2].GetMeetingCount <= 0 &&
                Globals.player.GetActiveBounties[idx].GetAssociates[idx2].GetWaitingTime[1] > 0 &&
                Globals.player.GetActiveBounties[idx].GetAssociates[idx2].GetWaitingTime[1] <
                Globals.time)
            {
                // Later replies pass the associate as the third argument, while first-contact
                // replies pass null.
                Globals.player.GetMessenger.AddMessage(Globals.player.GetActiveBounties[idx].GetAssociates[idx2].GetName,
                    "You flaked out on our appointment. RUDE.",
                    Globals.player.GetActiveBounties[idx].GetAssociates[idx2],
                    Helpers.RandInt(RETURNCALL_MINTIME, RETURNCALL_MAXTIME));
            }
            else if (timesContacted == 1)
            {
                Globals.player.GetMessenger.AddMessage(Globals.player.GetActiveBounties[idx].GetAssociates[idx2].GetName,
                    "You again? Stop bothering me.",
                    Globals.player.GetActiveBounties[idx].GetAssociates[idx2],
                    Helpers.RandInt(RETURNCALL_MINTIME, RETURNCALL_MAXTIME));
            }
            else 
            {
                Globals.player.GetMessenger.AddMessage(Globals.player.GetActiveBounties[idx].GetAssociates[idx2].GetName,
                    "STOP CALLING ME!",
                    Globals.player.GetActiveBounties[idx].GetAssociates[idx2],
                    Helpers.RandInt(RETURNCALL_MINTIME, RETURNCALL_MAXTIME));
            }

            // Called after the reply is chosen, so the next click sees the new value.
            Globals.player.GetActiveBounties[idx].GetAssociates[idx2].IncreaseContactValue();
        }

        private void OnClickBounties(object sender, System.EventArgs e)
        {
            // Does not call ClearEverything; it clears associates and text and turns the main menu
            // off by itself.
            associateButtons.Clear();
            backbutton.active = true;
            infotext.DisplayedString = string.Empty;

            phoneState = PhoneStates.activebounties;
            for (int i = 0; i < mainmenubuttons.Count; ++i)
            {
                mainmenubuttons[i].active = false;
            }

            // Rebuilt on every visit so the list matches the current active bounties; the index i
            // goes into parameter1 for OnClickBounty.
            bountybuttons.Clear();
            for (int i = 0; i < Globals.player.GetActiveBounties.Count; ++i)
            {
                PhoneButton button = new PhoneButton(0, 0, SCREENWIDTH, BUTTONHEIGHT, OnClickBounty);
                button.parameter1 = i;
                button.SetName(Globals.player.GetActiveBounties[i].GetName);
                bountybuttons.Add(button);
            }

            backbutton.active = true;
        }


        private void OnClickMainMenu(object sender, System.EventArgs e)
        {
            // Together with the two bounty-list clears below, this empties every dynamic list
            // before the menu is shown.
            ClearEverything();

            associateButtons.Clear();
            backbutton.active = false;
            phoneState = PhoneStates.mainmenu;
            bountybuttons.Clear();

            for (int i = 0; i < mainmenubuttons.Count; ++i)
            {
                mainmenubuttons[i].active = true;
            }
            // Indexes 0 and 2 get counts, e.g. "ACTIVE BOUNTIES (3)"; index 1, the burner button,
            // keeps its fixed label.
            mainmenubuttons[0].SetName(string.Format("ACTIVE BOUNTIES ({0})", Globals.player.GetActiveBounties.Count));
            mainmenubuttons[2].SetName(string.Format("CONTACTS ({0})", Globals.buddies.Count));
        }


        public override void Update(int elapsedTime)
        {
            clickTimer -= elapsedTime;

            // The housing's top moves between the window's bottom edge (hidden) and the window
            // height minus 300 (fully shown) as Transition changes. For example, on a 720-pixel
            // window it goes from 720 to 420.
            phoneHousing.Position = new Vector2f(MARGIN_LEFT,
                Helpers.Lerp((int)Globals.screenManager.App.Size.Y,
                (int)Globals.screenManager.App.Size.Y - PHONE_HEIGHT, Transition));
            // The display follows the housing, offset 20 pixels right and down.
            phoneScreen.Position = new Vector2f(phoneHousing.Position.X + MARGIN / 2, phoneHousing.Position.Y + MARGIN / 2);

            for (int i = 0; i < mainmenubuttons.Count; ++i)
            {
                // Menu and bounty rows sit 20 pixels below the display's top and 30 apart, e.g.
                // row 2 is at top + 80.
                mainmenubuttons[i].SetPosition((int)(phoneScreen.Position.X + phoneScreen.Size.X / 2), (int)phoneScreen.Position.Y + i * BUTTONHEIGHT + MARGIN / 2);
            }

            for (int i = 0; i < bountybuttons.Count; ++i)
            {
                bountybuttons[i].SetPosition((int)(phoneScreen.Position.X + phoneScreen.Size.X / 2), (int)phoneScreen.Position.Y + i * BUTTONHEIGHT + MARGIN / 2);
            }

            // The burner button sits at the display's top + 260 - 60 = 200, and the back button at
            // top + 260 - 15 = 245, with BUTTONHEIGHT / 2 rounded down by integer division to 15.
            burnerButton.SetPosition((int)(phoneScreen.Position.X + phoneScreen.Size.X / 2)
                , (int)(phoneScreen.Position.Y + phoneScreen.Size.Y - BUTTONHEIGHT * 2));
            infotext.Position = new Vector2f(phoneScreen.Position.X + 3, phoneScreen.Position.Y + 3);
            backbutton.SetPosition((int)(phoneScreen.Position.X + phoneScreen.Size.X / 2)
                , (int)(phoneScreen.Position.Y + phoneScreen.Size.Y - BUTTONHEIGHT / 2));
            
            base.Update(elapsedTime);
        }

        public override void ExitScreen()
        {
            AudioManager.PlaySound("whoosh");
            base.ExitScreen();
        }

        public override void UpdateInput(int elapsedTime)
        {
            // A click to the left, to the right or above the housing closes the phone. There is no
            // check below it, because the fully open housing reaches the window's bottom.
            bool exit = InputManager.MouseLeftClick &&
                (InputManager.MousePosX < phoneHousing.Position.X || 
                InputManager.MousePosX > phoneHousing.Position.X + phoneHousing.Size.X ||
                InputManager.MousePosY < phoneHousing.Position.Y);

            // Returning at once keeps the closing click from reaching any button.
            if (exit)
            {
                ExitScreen();
                return;
            }

            // Every list is polled each frame; the page that results depends on which lists hold
            // buttons and which buttons are active.
            for (int i = 0; i < mainmenubuttons.Count; ++i)
            {
                mainmenubuttons[i].UpdateInput(elapsedTime);
            }
            for (int i = 0; i < bountybuttons.Count; ++i)
            {
                bountybuttons[i].UpdateInput(elapsedTime);
            }
            for (int i = 0; i < associateButtons.Count; ++i)
            {
                associateButtons[i].UpdateInput(elapsedTime);
            }
            burnerButton.UpdateInput(elapsedTime);
            backbutton.UpdateInput(elapsedTime);

            for (int i = 0; i < contactButtons.Count; ++i)
            {
                contactButtons[i].UpdateInput(elapsedTime);
            }
            for (int i = 0; i < contactInfoButtons.Count; ++i)
            {
                contactInfoButtons[i].UpdateInput(elapsedTime);
            }

            base.UpdateInput(elapsedTime);
        }

        public override void Draw2D(int elapsedTime)
        {
            // The backdrop darkens from fully transparent to alpha 48 as Transition changes.
            DrawManager.DrawFill(Helpers.Lerp(new Color(0, 0, 0, 0), new Color(0, 0, 0, 48), Transition));

            DrawManager.Draw(phoneHousing);
            DrawManager.Draw(phoneScreen);
            for (int i = 0; i < mainmenubuttons.Count; ++i)
            {
                mainmenubuttons[i].Draw();
            }

            for (int i = 0; i < bountybuttons.Count; ++i)
            {
                bountybuttons[i].Draw();
            }

            for (int i = 0; i < associateButtons.Count; ++i)
            {
                associateButtons[i].Draw();
            }

            for (int i = 0; i < contactButtons.Count; ++i)
            {
                contactButtons[i].Draw();
            }
            for (int i = 0; i < contactInfoButtons.Count; ++i)
            {
                contactInfoButtons[i].Draw();
            }
            burnerButton.Draw();
            backbutton.Draw();
            // Info text is drawn after the buttons, so it lies on top of them.
            DrawManager.Draw(infotext);

            base.Draw2D(elapsedTime);
        }
    } // end of class PhoneScreen
}
