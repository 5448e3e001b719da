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
            // The stipple and width only apply while the base class draws; afterwards the stipple
            // is off and the width is the plain lines' 3 again.
            Gl.glLineWidth(2);
            Gl.glLineStipple(2, 0xAAAA);
            Gl.glEnable(Gl.GL_LINE_STIPPLE);

            base.Draw();

            Gl.glLineWidth(3);
            Gl.glDisable(Gl.GL_LINE_STIPPLE);
        }

        #endregion
    }
}
