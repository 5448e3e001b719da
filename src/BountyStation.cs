/*
 * Places a station in the world with a single on-screen button that opens the bounty screen, but
 * only while the player is near and not bound. Update sets the button's active flag each frame
 * from the player's distance and BindMaster, and only then passes input to it. Draw2D draws the
 * button, and Draw3D queues the station's sprite and label into the shared batch managers.
 */
using System;

using SFML;
using SFML.Graphics;
using SFML.Window;
using Tao.OpenGl;

namespace bounty1
{
    class BountyStation : BaseEntity
    {
        private MenuButton enterButton;

        public BountyStation()
            : base()
        {
            // The button is given half the window width as x and a y 90 pixels above the window's
            // bottom edge, with a size of 500 by 45.
            enterButton = new MenuButton((int)Globals.screenManager.App.Size.X / 2, (int)Globals.screenManager.App.Size.Y - 90, 
                500, 45, OnClickEnter);
            enterButton.SetName("ENTER BOUNTY STATION");
        }

        private void OnClickEnter(object sender, System.EventArgs e)
        {
            // Returning when a BountyScreen is already on the stack means repeated clicks never
            // push a second copy.
            if (Globals.screenManager.GetScreenInStack("BountyScreen"))
                return;

            AudioManager.PlaySound("doorenter");
            Globals.screenManager.AddScreen(new BountyScreen());
        }

        #region game flow methods
        public override void Update(int elapsedTime)
        {
            // The button accepts input only within 64 units of the player, and only while
            // BindMaster is null.
            if (Globals.player.BindMaster == null && Helpers.GetDistance2D(Globals.player.GetPosition, this.GetPosition) <= 64)
            {
                enterButton.active = true;
                enterButton.UpdateInput(elapsedTime);
            }
            else
                enterButton.active = false;
        }

        public override void Draw2D(int elapsedTime)
        {
            enterButton.Draw();
        }

        public override void Draw3D(int elapsedTime)
        {
            DrawManager.batchManagerQuads.AddQuadSquare(position.X, position.Y, 1, 32, 32, Color.White, "bountystation");
            DrawManager.batchManagerText.AddString("BOUNTY STATION", new Color(255,255,255,224), 2, 
                position.X + 32, position.Y, 4, TextAlign.leftCenter);
        }
        #endregion
    } // end of class BountyStation
}
