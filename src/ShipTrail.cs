/*
 * A single trail segment drawn at a fixed height. Over its lifetime its colour fades from the
 * given colour toward the half-darkened one, and it flags itself for deletion once its timer
 * reaches 1.
 */
using SFML.Graphics;
using SFML.Window;


namespace bounty1
{
    class ShipTrail
    {
        int lifetime;
        Vector2f start, end;
        float timer;
        bool shouldDelete;

        public bool ShouldDelete { get { return shouldDelete; } }

        int height;

        public ShipTrail(Vector2f pos1, Vector2f pos2, int Height, int _lifetime)
        {
            start = pos1;
            end = pos2;
            height = Height;
            lifetime = _lifetime;
        }

        public void Update(int elapsedTime)
        {
            timer = Helpers.Transition(elapsedTime, timer, (float)lifetime);
            if (timer >= 1) shouldDelete = true;
        }

        public void Draw3D(Color color)
        {
            // The end colour is the trail colour blended halfway to black, so an expiring segment
            // is dimmed but not black.
            Color endcolor = Helpers.Lerp(color, Color.Black, 0.5f);
            Color draw = Helpers.Lerp(color, endcolor, timer);
            DrawManager.batchManagerLines.AddLine(start.X, start.Y, height, end.X, end.Y, height, draw, draw);
        }
    }
}
