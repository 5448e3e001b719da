using System;
using SFML;
using SFML.Graphics;
using SFML.Window;
using SFML.Audio;
using Color = SFML.Graphics.Color;

namespace bounty1
{
    /// <summary>
    /// Stationary entity on a planet tile. Its enter button is live only when the player is within
    /// 64 units and bound to no master.
    /// </summary>
    public class Building : BaseEntity
    {
        //a body that can't move

        MenuButton enterButton;
        Planet ownerPlanet;

        public Planet GetOwnerPlanet
        {
            get
            {
                return ownerPlanet;
            }
        }

        public Building() : base()
        {
            //generate a name
            name = Globals.nameGenerator.GenerateBuildingName();

            // The button position is fixed from the window size when the building is created, so
            // it does not follow later window changes.
            enterButton = new MenuButton((int)Globals.screenManager.App.Size.X / 2, (int)Globals.screenManager.App.Size.Y - 90, 500, 45, OnClickEnter);
            enterButton.SetName("ENTER " + name);
        }

        public void SetOwner(Planet p)
        {
            ownerPlanet = p;
        }

        /// <summary>
        /// An associate still waiting here takes priority: the player gets a text message naming
        /// the bounty's region and planet, and the door sound and bartender are skipped.
        /// </summary>
        private void OnClickEnter(object sender, EventArgs e)
        {
            //first, check if anyone is in this building

            Associate localAssociate = GetAssociateInBuilding();
            if (localAssociate != null)
            {
                //show what region they are in

                string senderName = localAssociate.GetName;
                string body = string.Format("That {0} {1} is on the {2} region of planet {3}.", Globals.nameGenerator.GetName("slang"), localAssociate.GetOwner.GetName, localAssociate.GetOwner.GetNPCBounty.GetRegion, localAssociate.GetOwner.GetNPCBounty.GetPlanet.GetName);
                Globals.player.GetMessenger.AddTextMessage(senderName, body, null, 0);
                localAssociate.IncreaseMeetingCount();
                return;
            }

            //play a door sound
            AudioManager.PlaySound("doorenter");

            if (!ShowBartender())
            {
                Globals.player.GetHud.SetInfoText("NOTHING HERE");
            }
        }

        /// <summary>
        /// Only the first active bounty on this planet whose region matches this building's tile
        /// direction gets a popup, pointing from the building to the bounty.
        /// </summary>
        private bool ShowBartender()
        {
            //show the bartender popup, if the locations are with the player's various bounty
            for (int i = 0; i < Globals.player.GetActiveBounties.Count; i++)
            {
                // Requires SetOwner to have been called; with no owner planet this line throws.
                if (ownerPlanet.GetTiles[GetTile.X, GetTile.Y].GetCardinalDir == Globals.player.GetActiveBounties[i].GetNPCBounty.GetRegion && Globals.player.GetActiveBounties[i].GetNPCBounty.GetPlanet == ownerPlanet)
                {
                    //show the arrow
                    float angle = Helpers.GetVectorAngle(position, Globals.player.GetActiveBounties[i].GetNPCBounty.GetPosition);

                    BartenderPopup bartenderPopup = new BartenderPopup("BARTENDER",
                        string.Format("I last saw {0} at\nthis direction:", Globals.player.GetActiveBounties[i].GetName), angle);

                    Globals.screenManager.AddScreen(bartenderPopup);
                    return true;
                }
            }

            //didn't show it
            return false;
        }

        private Associate GetAssociateInBuilding()
        {
            //returns any associate that is still waiting here

            for (int i = 0; i < Globals.player.GetActiveBounties.Count; i++)
            {
                for (int j = 0; j < Globals.player.GetActiveBounties[i].GetAssociates.Length; j++)
                {
                    // Index 1 of the waiting time is compared as the end of the wait; once the
                    // game time passes it, the associate no longer counts as present.
                    if(Globals.player.GetActiveBounties[i].GetAssociates[j].GetLocation == this && Globals.time <=  Globals.player.GetActiveBounties[i].GetAssociates[j].GetWaitingTime[1])
                    {
                        return Globals.player.GetActiveBounties[i].GetAssociates[j];
                    }
                }
            }

            //didn't find the location
            return null;
        }

    

        public override void Update(int elapsedTime)
        {
            //only see the button if we are near the building
            //and not in a location screen

            if(Globals.player.BindMaster == null && Helpers.GetDistance2D(Globals.player.GetPosition, GetPosition) <= 64)
            {
                enterButton.active = true;
                enterButton.UpdateInput(elapsedTime);
            }
            else
            {
                enterButton.active = false;
            }
           
        }

        public override void Draw2D(int elapsedTime)
        {
            enterButton.Draw();
        }

        public override void Draw3D(int elapsedTime)
        {
            //smaller than medium

            DrawManager.batchManagerQuads.AddQuadSquare(position.X, position.Y, 1, 32, 32, Color.White, "building");
            DrawManager.batchManagerText.AddString(name, new Color(255, 255, 255, 224), 2f, position.X + 32, position.Y, 2, TextAlign.leftCenter);
           
        }
    }
}
