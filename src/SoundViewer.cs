/*
 * Screen that lists every sound cue as an entry, plays a cue when it is clicked or stepped to with
 * the arrow keys, and rebuilds the list whenever the filter text changes. GenerateButtons builds
 * name-sorted buttons from AudioManager.soundcues, PositionButtons lays them out in columns, and
 * buttonText holds one Text per button at the same index. Draw2D indexes both arrays with the same
 * i, so every rebuild must replace them together. selectedIndex and hoverIndex are indices into
 * buttons, with -1 meaning none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SFML.Graphics;
using SFML.Audio;
using SFML.Window;

namespace bounty1
{
    public class SoundViewer : Screen
    {
        const int BUTTONWIDTH = 200;
        const int BUTTONHEIGHT = 24;
        const int START_Y = 60;

        MenuButton[] buttons = null;
        int selectedIndex = -1;
        int hoverIndex = -1;
        TextBox filterBox;
        Text filterText;
        Text[] buttonText;
        string lastFilter = string.Empty;

        public SoundViewer()
        {
            filterBox = new TextBox(new Vector2f(100, 10), Fonts.Default, 22);
            filterBox.textColor = new Color(250, 140, 0);

            // A null filter is passed on first build, so what gets listed depends on how
            // Helpers.NameContainsText treats null.
            buttons = GenerateButtons(null);
            PositionButtons();

            filterText = new Text("filter:", TextManager.GetFont(Fonts.Default), 19);
            filterText.Position = filterBox.Position + new Vector2f(-60, 0);

            buttonText = new Text[buttons.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                buttonText[i] = new Text(buttons[i].name, TextManager.GetFont(Fonts.Default), 19);
                // The drawn text uses the button name, not its label, so the sound count suffix is
                // not shown on screen.
                buttonText[i].Position = new Vector2f(buttons[i].PositionX, buttons[i].PositionY);
            }

        }

        private void PositionButtons()
        {
            // Columns start at x 120 and y 60 and step down 24 per button; with a video height of
            // 720, y wraps after 684, so each column holds 27 buttons, with the next column 200 to
            // the right.
            int x = 120;
            int y = START_Y;
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].SetPosition(x, y);
                y += BUTTONHEIGHT;
                if (y > Globals.optionsData.videoHeight - BUTTONHEIGHT)
                {
                    y = START_Y;
                    x += BUTTONWIDTH;
                }
            }
        }

        private MenuButton[] GenerateButtons(string[] filter)
        {
            List<MenuButton> list = new List<MenuButton>();
            // The null check is part of the loop condition, so a missing cue table gives an empty
            // list instead of an exception.
            for (int i = 0; AudioManager.soundcues != null && i < AudioManager.soundcues.Length; i++)
            {
                string cueName = AudioManager.soundcues[i].CueName;
                int count = AudioManager.soundcues[i].Sounds.Length;
                if (Helpers.NameContainsText(filter, cueName))
                {
                    MenuButton button = new MenuButton(0, 0, BUTTONWIDTH, BUTTONHEIGHT, OnClickItem);
                    button.SetName(cueName);
                    // parameter1 holds the number of sounds in the cue, and the label gets a
                    // suffix only when there are several, for example " (3)" for three.
                    button.parameter1 = count;
                    button.label = cueName;
                    if(count > 1)
                    {
                        button.label += string.Format(" ({0})", count);
                    }
                    list.Add(button);
                }                
            }

            // Sorting by name with string.CompareTo keeps the list order fixed however the cue
            // table is ordered.
            list.Sort(delegate(MenuButton p1, MenuButton p2)
            {
                return p1.name.CompareTo(p2.name);
            });

            return list.ToArray();
        }

        private void OnClickItem(object sender, EventArgs e)
        {
            // The click plays the entry under the mouse as tracked in hoverIndex, not the sender;
            // hoverIndex changes only after the mouse moves.
            if (hoverIndex < 0) { return; }

            selectedIndex = hoverIndex;
            PlayItem(selectedIndex);
        }

        private void PlayItem(int index)
        {
            // The bounds check lets a -1 selection and an empty list pass through without playing
            // anything.
            if (index < 0 || index >= buttons.Length) { return; }
            string soundName = buttons[index].name;

            AudioManager.PlaySound(soundName);
        }

        public override void UpdateInput(int elapsedTime)
        {
            if (InputManager.PressKey(Keyboard.Key.Escape))
            {
                ExitScreen();
            }

            if (InputManager.PressKey(Keyboard.Key.Space))
            {
                PlayItem(selectedIndex);
            }

            int localHover = -1;
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].UpdateInput(elapsedTime);
                // If several buttons report hover, the one with the highest index wins.
                if (buttons[i].IsHovering) { localHover = i; }
            }

            // keyboard control
            if (InputManager.PressKey(Keyboard.Key.Down))
            {
                // With nothing selected (-1), Down selects the first entry and wraps from the last
                // back to the first.
                if (selectedIndex < buttons.Length - 1) { selectedIndex++; }
                else { selectedIndex = 0; }

                PlayItem(selectedIndex);
            }
            if (InputManager.PressKey(Keyboard.Key.Up))
            {
                // Up from -1 or 0 wraps to the last entry; with an empty list this gives -1, which
                // PlayItem ignores.
                if (selectedIndex > 0) { selectedIndex--; }
                else { selectedIndex = buttons.Length - 1; }

                PlayItem(selectedIndex);
            }

            // mouse control
            if (InputManager.MouseHasMoved) { hoverIndex = localHover; }

            // update filter box
            filterBox.Update(elapsedTime);
            // The list is rebuilt only when the final filter text changes, because a rebuild
            // creates new buttons and Text objects.
            if (string.Compare(lastFilter, filterBox.FinalString) != 0)
            {
                lastFilter = filterBox.FinalString;
                UpdateFilter();
            }
            base.UpdateInput(elapsedTime);
        }

        private void UpdateFilter()
        {
            string filter = filterBox.FinalString;
            filter = filter.Trim();
            // Splitting on spaces with empty entries removed turns "  gun  shot " into the two
            // words gun and shot.
            string[] words = filter.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            buttons = GenerateButtons(words);
            PositionButtons();

            // Both indices are reset because they pointed into the old button array.
            selectedIndex = -1;
            hoverIndex = -1;
            buttonText = new Text[buttons.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                buttonText[i] = new Text(buttons[i].name, TextManager.GetFont(Fonts.Default), 19);
                buttonText[i].Position = new Vector2f(buttons[i].PositionX, buttons[i].PositionY);
            }
        }

        public override void Draw2D(int elapsedTime)
        {
            DrawManager.Draw(filterText);
            filterBox.Draw(elapsedTime, new Vector2f(0, 0), 1);
            for (int i = 0; i < buttons.Length; i++)
            {
                Color color = Color.Black;
                // Hover and selection use the same orange, and hover is checked first.
                if (i == hoverIndex) { color = new Color(255, 110, 0); }
                else if (i == selectedIndex) { color = new Color(255, 110, 0); }
                buttonText[i].Color = color;
                DrawManager.Draw(buttonText[i]);
            }
            base.Draw2D(elapsedTime);
        }
    }
}
