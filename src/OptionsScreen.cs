/*
 * Shows an options menu with a fixed title and controls help, a DONE button, a fullscreen toggle
 * and one button per fullscreen video mode that SFML reports. Clicks write to the shared
 * Globals.optionsData, then rebuild the app window and set up the 3D drawing state again. Keys or
 * the mouse wheel scroll every button by 30 pixels, while the title and help text stay where they
 * are.
 */
using System;
using System.Collections.Generic;

using SFML;
using SFML.Graphics;
using SFML.Window;
using SFML.Audio;

using Color = SFML.Graphics.Color;

namespace bounty1
{
    public class OptionsScreen : Screen
    {
        Text title;
        Text controls;

        List<MenuButton> buttons;

        public OptionsScreen()
        {
            SetupButtons();
        }

        private void SetupButtons()
        {
            title = new Text("OPTIONS", TextManager.GetFont(Fonts.thin), 160);
            title.Color = new Color(255, 255, 255);
            title.Position = new Vector2f(300, 0);

            controls = new Text("Controls:\nMove with WASD or ARROW KEYS.\nClick buttons with MOUSE LEFT BUTTON.\nPress DELETE to delete text messages.", TextManager.GetFont(Fonts.thin), 40);
            controls.Color = new Color(255, 255, 255);
            controls.Position = new Vector2f(300, 200);

            buttons = new List<MenuButton>();
            // The DONE and fullscreen buttons are placed from the current window size, so a
            // 1280x720 window puts DONE at 1180, 670.
            MenuButton b0 = new MenuButton((int)Globals.screenManager.App.Size.X - 100, (int)Globals.screenManager.App.Size.Y - 50, 100, 45, OnClickExit);
            b0.SetName("DONE");
            buttons.Add(b0);

            MenuButton b = new MenuButton((int)Globals.screenManager.App.Size.X - 200, (int)Globals.screenManager.App.Size.Y - 150, 350, 45, OnClickFullscreen);
            b.SetName("TOGGLE FULLSCREEN");
            buttons.Add(b);

            //create buttons for each fullscreen resolution
            for (int i = 0; i < VideoMode.FullscreenModes.Length; i++)
            {
                // Mode buttons stack downward from y 70 in 40-pixel steps, so the fourth mode (i =
                // 3) sits at y 190; parameter1 keeps the mode index for the click handler.
                MenuButton button = new MenuButton(150, 70 + (i * 40), 200, 38, OnClickRes);
                button.SetName(string.Format("{0}x{1}", VideoMode.FullscreenModes[i].Width, VideoMode.FullscreenModes[i].Height));
                

                button.parameter1 = i;
                buttons.Add(button);
            }
        }



        public override void PositionMenuItems()
        {
            // Rebuilding creates every button again from the new window size, which drops any
            // scroll offset applied earlier.
            SetupButtons();
            base.PositionMenuItems();
        }

        private void OnClickFullscreen(object sender, EventArgs e)
        {
            // The flag is flipped first and the window is then rebuilt; the 3D drawing setup is
            // redone only after that window change.
            Globals.optionsData.fullscreen = !Globals.optionsData.fullscreen;

            Screenmanager.ChangeAppWindow(false, null);

            //reset the shader
            DrawManager.Initialize3D();

        }

        private void OnClickRes(object sender, EventArgs e)
        {
            // The sender is the clicked resolution button, and its parameter1 indexes back into
            // VideoMode.FullscreenModes.
            MenuButton button = (MenuButton)sender;

            int index = button.parameter1;

            Globals.optionsData.videoWidth = (int)VideoMode.FullscreenModes[index].Width;
            Globals.optionsData.videoHeight = (int)VideoMode.FullscreenModes[index].Height;

            Screenmanager.ChangeAppWindow(false, null);

            //reset the shader
            DrawManager.Initialize3D();
        }

        private void OnClickExit(object sender, EventArgs e)
        {
            ExitScreen();
        }

     
        public override void UpdateInput(int elapsedTime)
        {
            // Down and up are an either-or, so at most one 30-pixel shift happens per frame.
            if (InputManager.MouseWheelDown || InputManager.PressKey(Keyboard.Key.Down) || InputManager.PressKey(Keyboard.Key.S))
            {
                for (int i = 0; i < buttons.Count; i++)
                {
                    buttons[i].SetPosition(buttons[i].PositionX, buttons[i].PositionY - 30);
                }
            }
            else if (InputManager.MouseWheelUp || InputManager.PressKey(Keyboard.Key.Up) || InputManager.PressKey(Keyboard.Key.W))
            {
                for (int i = 0; i < buttons.Count; i++)
                {
                    buttons[i].SetPosition(buttons[i].PositionX, buttons[i].PositionY + 30);
                }
            }

            // Escape exits before button input runs, so no button click is handled in that frame.
            if (InputManager.PressKey(Keyboard.Key.Escape))
            {
                OnClickExit(null, null);
                return;
            }

            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].UpdateInput(elapsedTime);
            }
        }

        public override void Draw2D(int elapsedTime)
        {
            DrawManager.DrawFill(new Color(128, 64, 0), 1);

            DrawManager.Draw(title);
            DrawManager.Draw(controls);

            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].Draw();
            }
        }
    }

}
