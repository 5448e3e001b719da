/*
 * Draws a cursor sprite at the mouse position each frame while enabled; Initialize must run before
 * Draw because it creates the sprite that Draw moves.
 */
using System.Drawing;
using SFML.Graphics; //Image
using SFML.Window; //Mouse
using System.IO; //Path, File
using System.Windows.Forms;

namespace bounty1
{
    public static class CursorManager
    {
        /// <summary>
        /// Defaults to false, so no cursor is drawn until SetDrawMouseCursor(true) is called.
        /// </summary>
        static bool drawMouseCursor;
        
        static string mouseImage;
        static Vector2f mouseOrigin;

        static SFML.Graphics.Sprite sprite;

        public static void Initialize()
        {
            mouseImage = "cursor";
            mouseOrigin = new Vector2f(0, 0);

            sprite = DrawManager.MakeSprite(mouseImage);
        }

        public static void SetDrawMouseCursor(bool value)
        {
            drawMouseCursor = value;
        }

        public static void Draw(int elapsedTime)
        {
            if (!drawMouseCursor)
            {
                return;
            }

            // The sprite is placed at the raw mouse coordinates, with no offset applied here.
            sprite.Position = new Vector2f(InputManager.MousePosX, InputManager.MousePosY);
            DrawManager.Draw(sprite);
        }

    }
}
