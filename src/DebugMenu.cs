/*
 * Debug overlay screen that stacks a column of buttons, each opening a viewer screen or closing
 * the menu, and lets number keys press them. The constructor builds the buttons in order, and that
 * order is both the on-screen order from top to bottom and the hotkey mapping, so key 1 presses
 * the first button. Each frame UpdateInput passes input to every button, checks the hotkeys and
 * the closing keys, then defers to the base screen. Draw2D draws the title and every button before
 * the base drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    public class DebugMenu : Screen
    {
        /// <summary>
        /// Position of the first button only; each later button keeps its x and moves 60 pixels
        /// down, which leaves a 10 pixel gap below each 50 pixel high button.
        /// </summary>
        private const int BUTTONWIDTH = 300;
        private const int BUTTONHEIGHT = 50;
        private const int BUTTONX = 400;
        private const int BUTTONY = 30;

        private List<MenuButton> buttons;
        private Text title;

        public DebugMenu()
        {
            transitionOffTime = 100;
            transitionOnTime = 100;

            buttons = new List<MenuButton>();
            
            // Close is added first, so it sits at the top and key 1 presses it.
            AddButton("Close", OnClickClose);
            AddButton("Sound viewer", OnClickSoundviewer);
            AddButton("Sprite viewer", OnClickSpriteviewer);
            AddButton("Joystick viewer", OnClickJoystickviewer);
            
            title = new Text("Debug menu", TextManager.GetFont(Fonts.Default), 19);
            title.Position = new Vector2f(20, 20);
        }

        #region Button events

        private void OnClickSoundviewer(object sender, EventArgs e)
        {
            Screenmanager.AddScreen(new SoundViewer());
        }

        private void OnClickSpriteviewer(object sender, EventArgs e)
        {
            Screenmanager.AddScreen(new SpriteViewer());
        }

        private void OnClickJoystickviewer(object sender, EventArgs e)
        {
            Screenmanager.AddScreen(new JoystickViewer());
        }

        #endregion

        /// <summary>
        /// Places each new button relative to the last one in the list, so buttons must be added in
        /// display order. With no buttons yet it uses BUTTONX and BUTTONY; the fourth button lands
        /// at y = 30 + 3 * 60 = 210.
        /// </summary>
        private void AddButton(string name, EventHandler<EventArgs> handler)
        {
            int xPos, yPos;
            if(buttons.Count <= 0)
            {
                xPos = BUTTONX;
                yPos = BUTTONY;
            }
            else
            {
                xPos = buttons[buttons.Count - 1].PositionX;
                yPos = buttons[buttons.Count - 1].PositionY + 60;
            }

            var button = new MenuButton(xPos, yPos, BUTTONWIDTH, BUTTONHEIGHT, handler);
            button.SetName(name);
            buttons.Add(button);
        }

        private void OnClickClose(object sender, EventArgs e)
        {
            ExitScreen();
        }

        public override void UpdateInput(int elapsedTime)
        {            
            for (var i = 0; i < buttons.Count; i++)
            {
                buttons[i].UpdateInput(elapsedTime);
            }

            // The else-if chain fires at most one hotkey per frame; keys 1 to 9 map to indices 0
            // to 8 and key 0 maps to index 9.
            if (InputManager.PressKey(Keyboard.Key.Num1))
            {
                Hotkey(0);
            }
            else if(InputManager.PressKey(Keyboard.Key.Num2))
            {
                Hotkey(1);
            }         
            else if (InputManager.PressKey(Keyboard.Key.Num3))
            {
                Hotkey(2);
            }
            else if (InputManager.PressKey(Keyboard.Key.Num4))
            {
                Hotkey(3);
            }
            else if (InputManager.PressKey(Keyboard.Key.Num5))
            {
                Hotkey(4);
            }
            else if (InputManager.PressKey(Keyboard.Key.Num6))
            {
                Hotkey(5);
            }
            else if (InputManager.PressKey(Keyboard.Key.Num7))
            {
                Hotkey(6);
            }
            else if (InputManager.PressKey(Keyboard.Key.Num8))
            {
                Hotkey(7);
            }
            else if (InputManager.PressKey(Keyboard.Key.Num9))
            {
                Hotkey(8);
            }
            else if (InputManager.PressKey(Keyboard.Key.Num0))
            {
                Hotkey(9);
            }
            
            // F11 closes the menu here, while ScreenManager opens it on F11 only when it is not
            // already the top screen, so the key toggles it.
            if (InputManager.PressKey(Keyboard.Key.Escape) || InputManager.PressKey(Keyboard.Key.F11))
            {
                OnClickClose(null, null);
            }
            
            base.UpdateInput(elapsedTime);
        }

        /// <summary>
        /// Indices past the last button are ignored, so with the four buttons here keys 5 to 0 do
        /// nothing.
        /// </summary>
        private void Hotkey(int index)
        {
            if (index >= buttons.Count)
                return;

            buttons[index].DoClick();
        }

        public override void Draw2D(int elapsedTime)
        {
            DrawManager.Draw(title);
            for (var i = 0; i < buttons.Count; i++)
            {
                buttons[i].Draw();
            }
            
            base.Draw2D(elapsedTime);
        }
    }
}
