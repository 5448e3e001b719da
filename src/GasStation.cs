/*
 * Draws a dockable station as a white circle of radius 192 with two labels stacked above it, then
 * lets the base class draw.
 */
using SFML.Graphics;

namespace bounty1
{
    public class GasStation : Dockable
    {
        public GasStation()
        {
            size = 192;
        }

        public override void Draw3D(int elapsedTime)
        {
            DrawManager.batchManagerText.AddString("THE BORN LOSER", Color.White, 4, position.X, position.Y - (size+64), 0, TextAlign.centerCenter);
            DrawManager.batchManagerText.AddString("(bar / space station)", Color.White, 3.50f, position.X, position.Y - (size + 170), 0, TextAlign.centerCenter);

            DrawManager.DrawCircleBatch(position.X, position.Y, 0, size, 4, Color.White);

            base.Draw3D(elapsedTime);
        }
    }
}
