/*
 * Batches coloured points for drawing as GL points: each AddPoint call appends one position and
 * one RGBA colour to the arrays and counters inherited from BatchManager.
 */
using SFML.Graphics;
using Tao.OpenGl;

namespace bounty1
{
    public class BatchManagerPoints : BatchManager
    {
        public BatchManagerPoints()
        {
            glDrawType = Gl.GL_POINTS;
            // Point size is GL state, so it stays at 4 for every point drawn afterwards until
            // something else changes it.
            Gl.glPointSize(4);
        }

        public void AddPoint(float x, float y, float z, Color color)
        {
            OverflowCheck(0);

            vertexPositions[vertexCounter] = x;
            vertexPositions[vertexCounter + 1] = y;
            vertexPositions[vertexCounter + 2] = z;
            // SFML colour channels are bytes from 0 to 255, and dividing by 255f maps them to 0–1
            // floats, so a channel of 128 becomes about 0.502.
            vertexColors[colorCounter] = color.R / 255f;
            vertexColors[colorCounter + 1] = color.G / 255f;
            vertexColors[colorCounter + 2] = color.B / 255f;
            vertexColors[colorCounter + 3] = color.A / 255f;

            // Both counters advance by the base class widths, so the next point is written
            // directly after this one.
            vertexCounter += VERTEXDIMENSIONS;
            colorCounter += COLORDIMENSIONS;
        }
    }
}
