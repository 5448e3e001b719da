using System;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    /// <summary>
    /// A clickable box with a text label. The position is the point picked by alignment (the
    /// centre by default); a left click while the mouse is inside raises the click handler with
    /// the button as sender.
    /// </summary>
    public class MenuButton
    {
        private const uint FONTSIZE = 28;

        protected int positionX;
        protected int positionY;
        protected int width;
        protected int height;
        protected float hoverTransition;
        protected Text nameText;

        private EventHandler<EventArgs> clickEvent;
        private RectangleShape box;
        private Color color;
        private Color hoverColor;
        private bool isHovering;
        private string buttonName;
        private string labelString;

        public bool active = true;
        public int parameter1;
        public int parameter2;
        public TextAlign alignment = TextAlign.centerCenter;

        public int PositionX { get { return positionX; } }
        public int PositionY { get { return positionY; } }
        public bool IsHovering { get { return isHovering; } }
        public string name { get { return buttonName; } }

        /// <summary>
        /// The text drawn on the button; SetName sets it to the name.
        /// </summary>
        public string label
        {
            get
            {
                return labelString;
            }
            set
            {
                labelString = value;
                if (nameText != null)
                {
                    nameText.DisplayedString = value;
                }
            }
        }

        public MenuButton(int posX, int posY, int width, int height, EventHandler<EventArgs> clickEvent)
        {
            positionX = posX;
            positionY = posY;
            this.width = width;
            this.height = height;
            this.clickEvent = clickEvent;
            box = new RectangleShape(new Vector2f(width, height));
        }

        /// <summary>
        /// Builds the label on the first call and only changes its string after that; the default
        /// box colours are applied on every call.
        /// </summary>
        public virtual void SetName(string value)
        {
            buttonName = value;
            if (nameText == null)
            {
                nameText = new Text(value, TextManager.GetFont(Fonts.Default), FONTSIZE);
            }
            label = value;
            SetColor(Globals.BUTTONCOLOR, Globals.BUTTONHOVERCOLOR);
        }

        protected void SetColor(Color normal, Color hover)
        {
            color = normal;
            hoverColor = hover;
        }

        public void SetPosition(int posX, int posY)
        {
            positionX = posX;
            positionY = posY;
        }

        public void DoClick()
        {
            if (clickEvent != null)
            {
                clickEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Top left corner of the button, from the position and the alignment (0..8 run left to
        /// right in steps of three, top to bottom within each step).
        /// </summary>
        private Vector2f GetTopLeft()
        {
            int horizontal = (int)alignment / 3;
            int vertical = (int)alignment % 3;
            return new Vector2f(positionX - width * horizontal / 2, positionY - height * vertical / 2);
        }

        public virtual void UpdateInput(int elapsedTime)
        {
            if (!active)
            {
                isHovering = false;
                hoverTransition = 0;
                return;
            }

            Vector2f topLeft = GetTopLeft();
            isHovering = Helpers.IsPointInBox((int)topLeft.X, (int)topLeft.X + width, (int)topLeft.Y, (int)topLeft.Y + height,
                InputManager.MousePosX, InputManager.MousePosY);

            //Hover transition
            if (isHovering)
            {
                hoverTransition = Helpers.Transition(elapsedTime, hoverTransition, 200);
            }
            else
            {
                hoverTransition = Helpers.Transition(elapsedTime, hoverTransition, -200);
            }

            if (isHovering && InputManager.MouseLeftClick)
            {
                DoClick();
            }
        }

        public virtual void Draw()
        {
            Draw(new Vector2f(0, 0));
        }

        public virtual void Draw(Vector2f offset)
        {
            if (!active)
            {
                return;
            }

            box.Position = GetTopLeft() + offset;
            box.FillColor = Helpers.Lerp(color, hoverColor, hoverTransition);
            DrawManager.Draw(box);

            DrawLabel(offset);
        }

        /// <summary>
        /// Draws the label at the button position, with the same alignment as the button.
        /// </summary>
        protected void DrawLabel(Vector2f offset)
        {
            if (nameText == null)
            {
                return;
            }

            nameText.Origin = TextManager.GetAlignment(alignment, nameText);
            nameText.Position = new Vector2f(positionX, positionY) + offset;
            DrawManager.Draw(nameText);
        }
    }
}
