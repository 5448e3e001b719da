/*
 * Builds a popup that, when given an angle, draws a black arrow at the screen centre pointing that
 * way and makes it jitter. UpdateInput re-randomizes the arrow's tilt, offset and scale every
 * WIGGLETIME milliseconds, and Draw2D places it, following the popup's drag offset.
 */
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    class BartenderPopup : Popup
    {
        static int WIGGLETIME = 200;
        Sprite arrow;
        float arrowAngle;
        int wiggleTimer;
        Vector2f wiggleOffset;

        public BartenderPopup(string title, string text, int width) : base(title, text, width)
        {

        }

        public BartenderPopup(string title, string text, float _arrowAngle) : base(title, text)
        {
            // SFML rotation is in degrees, and the angle is negated before conversion.
            arrowAngle = Helpers.RadianToDegree(-_arrowAngle);

            arrow = DrawManager.MakeSprite("arrow");
            arrow.Color = Color.Black;
            // The sprite rotates and scales about this point.
            arrow.Origin = new Vector2f(32, 16);
            arrow.Rotation = arrowAngle;
            wiggleTimer = WIGGLETIME;
        }

        public override void UpdateInput(int elapsedTime)
        {
            base.UpdateInput(elapsedTime);
            // The width constructor makes no arrow.
            if (arrow == null) return;

            wiggleTimer -= elapsedTime;
            if (wiggleTimer <= 0)
            {
                wiggleTimer = WIGGLETIME;
                // An arrowAngle of 90 yields a rotation between 75 and 105.
                arrow.Rotation = arrowAngle + Helpers.RandFloat(-15, 15);
                wiggleOffset.X = Helpers.RandFloat(-4, 4);
                wiggleOffset.Y = Helpers.RandFloat(-4, 4);
                arrow.Scale = new Vector2f(1 + Helpers.RandFloat(-.2f, .2f), 1 + Helpers.RandFloat(-.2f, .2f));
            }        
        }


        public override void Draw2D(int elapsedTime)
        {


            base.Draw2D(elapsedTime);
            if (arrow == null) return;
            arrow.Position = new Vector2f(Globals.screenManager.App.Size.X / 2, Globals.screenManager.App.Size.Y / 2);
            // The centre is recomputed every frame, then shifted by the drag and the current
            // wiggle.
            arrow.Position = new Vector2f(arrow.Position.X + dragOffsetX + wiggleOffset.X, arrow.Position.Y + dragOffsetY + wiggleOffset.Y);
            DrawManager.Draw(arrow);
        }
    }
}
