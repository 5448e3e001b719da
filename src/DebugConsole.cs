/*
 * Shows the shared Globals.debugMessages list as numbered, scrollable lines of text. Each
 * UpdateInput first calls Refresh to build Text objects for any new messages. It then snaps to the
 * bottom while autoscroll is on, and only after that handles keys: tilde closes, C clears, Up/Down
 * or the wheel scroll freely, Home jumps to the top and End resumes autoscroll. messages and
 * textNumbers are parallel lists, so index i in both belongs to the same message.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    public class DebugConsole : Screen
    {
        Color TEXTCOLOR = new Color(255, 224, 0);
        const int LINEHEIGHT = 28;
        const int MSG_MARGIN = 60;
        List<Text> textNumbers;
        List<Text> messages;
        bool autoScroll;

        public DebugConsole()
        {
            transitionOffTime = 1;
            transitionOnTime = 1;
            messages = new List<Text>();
            textNumbers = new List<Text>();
            autoScroll = true;

        }
        void Refresh()
        {
            // Equal counts mean nothing new; lines are only appended, so messages[i] always
            // mirrors Globals.debugMessages[i].
            if (Globals.debugMessages.Count == messages.Count)
            {
                return;
            }

            float lineY = 0;
            if (messages.Count > 0)
            {
                // New lines continue below the last built line, wherever scrolling has left it.
                lineY = messages[messages.Count - 1].Position.Y;
            }

            int curMessageCount = messages.Count; //if not zero, then just add, starting from current count
            // Starts at the old count so only new messages are built; a message starting with an
            // asterisk tints both its index and its text light red.
            for (int i = curMessageCount; i < Globals.debugMessages.Count; i++)
            {
                //check msg color
                Color c = Globals.debugMessages[i].StartsWith("*") ? new Color(255, 128, 128) : TEXTCOLOR;

                Text t = new Text(i.ToString(), TextManager.GetFont(Fonts.Default), 19);
                t.Color = c;
                t.Position = new Vector2f(5, lineY + LINEHEIGHT);
                textNumbers.Add(t);

                Text m = new Text(Globals.debugMessages[i], TextManager.GetFont(Fonts.Default), 19);
                m.Color = c;
                m.Position = new Vector2f(MSG_MARGIN, lineY + LINEHEIGHT);
                messages.Add(m);

                // Advancing by the rendered height spaces new lines by their own height;
                // LINEHEIGHT only separates the batch from the line before it, so in an empty
                // console the first line sits at y 28.
                lineY += m.GetGlobalBounds().Height;
            }
        }
        void ScrollAbsolute(bool bottom)
        {
            if (messages.Count == 0)
            {
                return;
            }

            float targetY;
            float delta;
            if (bottom)
            {
                // With a 720-pixel-high window the last line goes to y 650, so a last line at y
                // 900 gives a delta of -250.
                targetY = Globals.optionsData.videoHeight - 70;
                float curLastY = messages[messages.Count - 1].Position.Y; //flipped, so top is lower
                //--get the last msg pos - new pos(targetY). subtracting latter makes it go in proper reverse (down)
                delta = targetY - curLastY;
            }
            else
                {
                targetY = 50;
                float curFirstY = messages[0].Position.Y;
                delta = targetY - curFirstY;
            }

            ScrollDelta(delta);
        }

        void ScrollDelta(float delta)
        {
            for (int i = 0; i < messages.Count; i++)
            {
                messages[i].Position = new Vector2f(messages[i].Position.X, messages[i].Position.Y + delta);
                textNumbers[i].Position = new Vector2f(textNumbers[i].Position.X, textNumbers[i].Position.Y + delta);
            }
        }
        /// <summary>
        /// Because Refresh and the bottom snap run before key handling, pressing End only sets the
        /// flag and the snap happens on the next update.
        /// </summary>
        public override void UpdateInput(int elapsedTime)
        {
            Refresh();

            if (autoScroll)
            {
                ScrollAbsolute(true);
            }

            if (InputManager.PressKey(SFML.Window.Keyboard.Key.Tilde))
            {
                ExitScreen();
            }
            if (InputManager.PressKey(SFML.Window.Keyboard.Key.C))
            {
                // All three lists are cleared together so the indexes stay aligned; Refresh then
                // sees equal counts and builds nothing.
                Globals.debugMessages.Clear();
                messages.Clear();
                textNumbers.Clear();
                Refresh();
            }
            if (InputManager.HoldKey(SFML.Window.Keyboard.Key.Up) || InputManager.MouseWheelUp)
            {
                autoScroll = false;
                ScrollDelta((elapsedTime * 3));
            }
            else if (InputManager.HoldKey(SFML.Window.Keyboard.Key.Down) || InputManager.MouseWheelDown)
            {
                autoScroll = false;
                ScrollDelta((elapsedTime * -3));
            }
            else if (InputManager.PressKey(Keyboard.Key.Home))
            {
                autoScroll = false;
                ScrollAbsolute(false);
            }
            else if (InputManager.PressKey(Keyboard.Key.End))
            {
                autoScroll = true;
            }
        }

        public override void Draw2D(int elapsedTime)
        {
            for (int i = 0; i < messages.Count; i++)
            {
                DrawManager.Draw(messages[i]);
                DrawManager.Draw(textNumbers[i]);
            }
        }
    }
}
