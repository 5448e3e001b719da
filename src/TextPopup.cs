/*
 * Modal text-entry popup built on Screen: a single-line text box with OK and Cancel buttons.
 * UpdateInput routes the buttons, Enter and Escape to OnOK or OnCancel. OnOK passes the trimmed
 * text to the onDone handlers in GenericArgs.string01 and then exits, while Cancel exits without
 * calling them. Draw2D slides the whole layout in and out using the screen's Transition value.
 */
using System;
using SFML;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    public class TextPopup : Screen
    {
        protected string menuTitle;
        protected TextBox textBox;

        protected MenuButton[] menuButtons;

        //Handle the onDone event
        protected event EventHandler<GenericArgs> onDone;

        /// <summary>
        /// The done handler is subscribed here; subclasses can fire it with their own arguments
        /// through CallDone.
        /// </summary>
        public TextPopup(string title, EventHandler<GenericArgs> doneEvent)
            : base()
        {
            onDone += doneEvent;
            menuTitle = title;

            //Backdrop
            Vector2f center = Helpers.GetScreenCenter();
            int width = 500;

            //Textbox
            textBox = new TextBox(center + new Vector2f(width / -2, -30), Fonts.Default, 22.0f);
            // width / -2 is integer division giving -250, so the box starts 250 pixels left of
            // centre and 30 pixels above it. Input is capped at 30 characters.
            textBox.maxLength = 30;

            //Buttons
            int buttonWidth = 100;
            int buttonHeight = 40;
            int buttonVertSeperator = 60;
            // Cancel sits 100 pixels left of centre and OK 100 pixels right, both 60 pixels below
            // centre.
            MenuButton cancelButton = new MenuButton((int)center.X - buttonWidth, (int)center.Y + buttonVertSeperator, buttonWidth, buttonHeight, OnCancel);
            cancelButton.SetName("Cancel");
            MenuButton okButton = new MenuButton((int)center.X + buttonWidth, (int)center.Y + buttonVertSeperator, buttonWidth, buttonHeight, OnOK);
            okButton.SetName("OK");
            menuButtons = new MenuButton[] { cancelButton, okButton };
        }

        protected virtual void OnOK(object sender, EventArgs e)
        {
            //Check for blank string
            string result = textBox.FinalString;
            result = result.Trim();
            // Blank or whitespace-only input plays an error sound and keeps the popup open.
            if (result.Length <= 0)
            {
                AudioManager.PlaySound("clickerror");
            }
            else
            {
                GenericArgs args = new GenericArgs();
                args.string01 = result;

                // onDone fires before ExitScreen, so the handler runs before the popup starts to
                // transition off.
                if (onDone != null) onDone.Invoke(this, args);
                ExitScreen();
            }
        }

        protected void CallDone(GenericArgs e)
        {
            if (onDone != null)
            {
                onDone.Invoke(this, e);
            }
        }

        protected virtual void OnCancel(object sender, EventArgs e)
        {
            ExitScreen();
        }

        public override void UpdateInput(int elapsedTime)
        {
            base.UpdateInput(elapsedTime);
            textBox.Update(elapsedTime);
            for (int ii = 0; ii < menuButtons.Length; ++ii)
            {
                menuButtons[ii].UpdateInput(elapsedTime);
            }

            // Enter and Escape act as OK and Cancel, and Enter wins if both are pressed in the
            // same frame.
            if (InputManager.PressKey(Keyboard.Key.Return))
            {
                OnOK(this, null);
            }
            else if (InputManager.PressKey(Keyboard.Key.Escape))
            {
                OnCancel(this, null);
            }
           
        }

        public override void Draw2D(int elapsedTime)
        {
            //Backdrop
            Vector2f center = Helpers.GetScreenCenter();
            int width = 640;
            int height = 200;
            // The starting offset places the popup below the screen; with a centre Y of 384, it is
            // 1024 - 284 = 740 pixels.
            float slideStart = 1024f - (center.Y - height / 2.0f);

            Vector2f offset = new Vector2f(0, 0);
            // Slides the popup by Transition, from slideStart down through -40 to rest at 0.
            offset.Y = Helpers.PopLerp(slideStart, -40f, 0.0f, Transition);

            center += offset;
            Vector2f topCorner = center + new Vector2f(width / -2, height / -2);

            // Every element takes the same offset, so the box, title and buttons move together.
            textBox.Draw(elapsedTime, offset, Transition);

            //Text: title
            Vector2f titlePosition = topCorner + new Vector2f(width / 2, 30);
            DrawManager.Draw(TextManager.Make(menuTitle, Fonts.Default, 22, titlePosition, TextAlign.centerTop));


            //Menu buttons
            for (int ii = 0; ii < menuButtons.Length; ++ii)
            {
                menuButtons[ii].Draw(offset);
            }

        } //draw2D


    }
}
