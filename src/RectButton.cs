/*
 * Menu button drawn as a plain or textured rectangle at its position and size. Its Draw draws only
 * the rectangle and does not call the base Draw.
 */
using System;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    public class RectButton : MenuButton
    {
        private RectangleShape rectangle;

        public RectButton(int posX, int posY, int Width, int Height, EventHandler<EventArgs> clickEvent)
            : base(posX, posY, Width, Height, clickEvent)
        {
            alignment = TextAlign.leftTop;
            rectangle = new RectangleShape
            {
                Position = new Vector2f(posX, posY),
                Size = new Vector2f(width, height),
            };
        }

        /// <summary>
        /// The texture always comes from the sheet named sheet01; spriteName only selects the
        /// sub-rectangle within it.
        /// </summary>
        public void SetRect(string spriteName)
        {
            rectangle.Texture = DrawManager.GetImage("sheet01");
            rectangle.TextureRect = DrawManager.GetSpriteTextureRect(spriteName);
        }

        public void SetRectColor(Color color)
        {
            rectangle.FillColor = color;
        }

        #region Drawing

        public override void Draw()
        {
            DrawManager.Draw(rectangle);
        }

        #endregion
    }
}
