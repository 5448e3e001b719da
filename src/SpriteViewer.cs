/*
 * Lays out every sprite name known to DrawManager as a grid of labeled buttons, so images can be
 * browsed, filtered and inspected. GenerateButtons rebuilds both the button array and a parallel
 * array of labels, and ScrollScreen and Draw2D rely on the two sharing indexes. When the filter
 * box text changes, the grid is rebuilt using the space-separated words as the filter. Hovering a
 * button shows that sprite's size and start coordinates next to the mouse.
 */
using System;
using System.Collections.Generic;

using SFML;
using SFML.Graphics;
using SFML.Window;
using SFML.Audio;

using Color = SFML.Graphics.Color;
using Point = System.Drawing.Point;
using System.Xml.Serialization;

namespace bounty1
{
    public class SpriteViewer : Screen
    {
        /// <summary>
        /// Spacing in pixels: where wrapped rows start, the gap added below a row's tallest image,
        /// and the gap between cells, which also sets the info text's offset below the cursor.
        /// </summary>
        private const int LEFTMARGIN = 10;
        private const int ROWGAP = 50;
        private const int COLUMNGAP = 30;


        private MenuButton[] buttons;
        TextBox filterBox;

        Text[] buttonText;
        Text infoText;
        Text filterText;//draws the words Filter

        string lastFilter = string.Empty;


        public SpriteViewer()
        {
            // The first layout passes a null filter; later rebuilds pass the word array built in
            // UpdateFilter.
            GenerateButtons(null);

            filterBox = new TextBox(new Vector2f(100, 10), Fonts.Default, 22);
            filterBox.textColor = new Color(255, 224, 128);

            filterText = new Text("Filter:", TextManager.GetFont(Fonts.Default), 19);
            filterText.Position = filterBox.Position + new Vector2f(-60, 0);

            infoText = new Text("", TextManager.GetFont(Fonts.Default), 19);


        }

        private void GenerateButtons(string[] filter)
        {
            List<MenuButton> buttonList = new List<MenuButton>();

            //the position to put the next button at
            int posX = 20;
            // The first row starts at x 20, while wrapped rows start at LEFTMARGIN (10).
            int posY = 80;

            //the furthest or tallest position of a button in a row
            int maxHeight = 0;

            string[] spriteList = DrawManager.getImagenames;

            for (int i = 0; i < spriteList.Length; i++)
            {
                string imageName = spriteList[i];

                if (!Helpers.NameContainsText(filter, imageName))
                {
                    continue;
                }

                SpriteData data = DrawManager.GetSpriteData(imageName);

                //width of text
                int stringWidth = (int)TextManager.GetStringWidth(imageName, Fonts.Default, 19);

                //width of the image sprite
                int imageWidth = data.Width;
                int imageHeight = data.Height;

                //find the widest width
                int widest = (stringWidth > imageWidth) ? stringWidth : imageWidth;

                //see if we need to go to the next row
                if (posX + widest + COLUMNGAP > Globals.optionsData.videoWidth)
                {
                    //next row
                    posY += maxHeight + ROWGAP;//the row starting position
                    posX = LEFTMARGIN;
                    maxHeight = 0;
                }

                //replace the maximum
                if(maxHeight < imageHeight)
                {
                    maxHeight = imageHeight;
                }
                
                //make a button at this position

                MenuButton m = new MenuButton(posX, posY, widest, maxHeight, null);
                m.SetName(imageName);

                m.alignment = TextAlign.leftTop;
                // parameter1 and parameter2 hold the sprite's own width and height, apart from the
                // button's row-based height.
                m.parameter1 = imageWidth;
                m.parameter2 = imageHeight;

                buttonList.Add(m);

                //move the X the the right
                posX += widest + COLUMNGAP;

                //continue the loop
            }
            
            buttons = buttonList.ToArray();


            //addd text to button
            buttonText = new Text[buttons.Length];

            // Labels sit at each button's top-left corner, matching the leftTop alignment, and a
            // rebuild puts everything back at the unscrolled positions.
            for(int i = 0; i < buttons.Length; i++)
            {
                buttonText[i] = new Text(buttons[i].name, TextManager.GetFont(Fonts.Default), 19);
                buttonText[i].Position = new Vector2f(buttons[i].PositionX, buttons[i].PositionY);
            }        
        }

        private void OnClickItem(object sender, EventArgs e)
        {
           
        }

        public override void UpdateInput(int elapsedTime)
        {
            if (InputManager.PressKey(Keyboard.Key.Escape))
            {
                ExitScreen();
            }

            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].UpdateInput(elapsedTime);
            }

            //here we scroll up and down

            if (InputManager.MouseWheelDown)
            {
                ScrollScreen(-100);
            }
            else if (InputManager.MouseWheelUp)
            {
                ScrollScreen(100);
            }

            filterBox.Update(elapsedTime);

            // Only a change in the box text triggers a rebuild, so the layout is not generated
            // again every frame.
            if (string.Compare(lastFilter, filterBox.FinalString) != 0)
            {
                lastFilter = filterBox.FinalString;
                UpdateFilter();
            }

            base.UpdateInput(elapsedTime);
        }

        private void UpdateFilter()
        {
            string f = filterBox.FinalString;
            f = f.Trim();

            // Runs of spaces give no empty words: "ship  red " becomes ship and red, and an empty
            // box gives an empty array.
            string[] filters = f.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            GenerateButtons(filters);
        }

        /// <summary>
        /// Scrolling moves the button rectangles and their labels.
        /// </summary>
        private void ScrollScreen(int delta)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                // Each label moves with its button, so index i stays aligned in both arrays.
                buttons[i].SetPosition(buttons[i].PositionX, buttons[i].PositionY + delta);
                buttonText[i].Position = new Vector2f(buttons[i].PositionX, buttons[i].PositionY);
            }
        }

        public override void Draw2D(int elapsedTime)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
               
                //highlight the button redtang if moused over
                if (buttons[i].IsHovering)
                {
                    DrawHoverBox(i);
                }

                //draw the text that is named after the picture
                Color c = (buttons[i].IsHovering) ? new Color(255, 160, 0) : Color.White;
                buttonText[i].Color = c;

                DrawManager.Draw(buttonText[i]);
            }

            //draw info on he mouse position, always on 
            for (int i = 0; i < buttons.Length; i++)
            {
                // Info is drawn in a second pass after all labels, so it lies on top of them.
                if (buttons[i].IsHovering)
                {
                    DrawInfo(i);
                }
            }
           

            //draw the filter
            DrawManager.Draw(filterText);

            filterBox.Draw(elapsedTime, new Vector2f(0, 0), 1f);

            base.Draw2D(elapsedTime);
        }

        private void DrawInfo(int index)
        {
            SpriteData spriteData = DrawManager.GetSpriteData(buttons[index].name);

            string infoString = string.Format("w: {0}  h: {1}\nx: {2} y: {3}", spriteData.Width, spriteData.Height, spriteData.StartX, spriteData.StartY);
            Vector2f textPos = new Vector2f(InputManager.MousePosX, InputManager.MousePosY + COLUMNGAP);

            //draw sprite info near the mouse cursor
            Text info = this.infoText;
            // The single infoText object is reused on each call, placed at the mouse position
            // shifted down by COLUMNGAP.
            info.Position = textPos;
            info.DisplayedString = infoString;
            DrawManager.Draw(info);

        }

        private void DrawHoverBox(int index)
        {
           
        }
    }
}
