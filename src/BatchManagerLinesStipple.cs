using SFML.Graphics;
using SFML.Window;
using Tao.OpenGl;
using Color = SFML.Graphics.Color;

namespace bounty1
{
    public class BatchManagerLinesStipple : BatchManagerLines
    {
        #region Draw

        public override void Draw()
        {
            // The stipple and width only apply while the base class draws; afterwards both are
            // reset so later lines are drawn solid.
            Gl.glLineWidth(2);
            Gl.glLineStipple(2, 0xAAAA);
            Gl.glEnable(Gl.GL_LINE_STIPPLE);

            base.Draw();

            Gl.glLineWidth(1);
            Gl.glDisable(Gl.GL_LINE_STIPPLE);
        }

        #endregion
    }
}
