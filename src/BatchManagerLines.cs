using SFML.Graphics;
using Tao.OpenGl;

namespace bounty1
{
    /// <summary>
    /// Collects line segments into the base class's vertex and colour arrays and draws them as
    /// GL_LINES, two vertices per segment.
    /// </summary>
    public class BatchManagerLines : BatchManager
    {
        public BatchManagerLines()
        {
            glDrawType = Gl.GL_LINES;
        }

        /// <summary>
        /// Outlines an axis-aligned rectangle centred on (x, y) on the plane at z as four separate
        /// segments, which takes eight vertices.
        /// </summary>
        public void AddBatchLineQuad(float x, float y, float z, float sizeX, float sizeY, Color color)
        {
            //Top left to top right
            AddLine(x - sizeX / 2f, y - sizeY / 2f, z, x + sizeX / 2f, y - sizeY / 2f, z, color, color);
            //Bottom left to bottom right
            AddLine(x - sizeX / 2f, y + sizeY / 2f, z, x + sizeX / 2f, y + sizeY / 2f, z, color, color);
            //Left upper corner to left bottom corner
            AddLine(x - sizeX / 2f, y - sizeY / 2f, z, x - sizeX / 2f, y + sizeY / 2f, z, color, color);
            //Right upper corner to right bottom corner
            AddLine(x + sizeX / 2f, y - sizeY / 2f, z, x + sizeX / 2f, y + sizeY / 2f, z, color, color);
        }

        /// <summary>
        /// The arrow runs along the z axis from z down to z - size. The size is an int, so size / 4
        /// and size / 2 round down; for example, size 10 gives head offsets of 2 and 5.
        /// </summary>
        public void AddBatchLineArrow(float x, float y, float z, bool pointUp, Color color, int size)
        {
            if (pointUp)
            {
                AddLine(x, y, z, x, y, z - size, color, color);
                AddLine(x, y, z, x + size / 4, y, z - size / 2, color, color);
                AddLine(x, y, z, x - size / 4, y, z - size / 2, color, color);
            }
            else
            {
                AddLine(x, y, z, x, y, z - size, color, color);
                AddLine(x, y, z - size, x + size / 4, y, z - size + size / 2, color, color);
                AddLine(x, y, z - size, x - size / 4, y, z - size + size / 2, color, color);
            }
        }

        /// <summary>
        /// Adds a 3D line to the batch.
        /// Draws from x1/y1 to x2/y2.
        /// </summary>
        /// <param name="x1">The first x-position.</param>
        /// <param name="y1">The first y-position.</param>
        /// <param name="z1">The first z-position.</param>
        /// <param name="x2">The second x-position.</param>
        /// <param name="y2">The second y-position.</param>
        /// <param name="z2">The second z-position.</param>
        /// <param name="color1">The first color at vertex 1.</param>
        /// <param name="color2">The second color at vertex 2.</param>
        public void AddLine(float x1, float y1, float z1, float x2, float y2, float z2, Color color1,
            Color color2)
        {
            // Checked before writing, because each call writes six positions and eight colour
            // values from the current counters.
            OverflowCheck(0);
            // This sets global GL state as each line is added, not when the batch is drawn.
            Gl.glLineWidth(3);
            vertexPositions[vertexCounter] = x1;
            vertexPositions[vertexCounter + 1] = y1;
            vertexPositions[vertexCounter + 2] = z1;

            vertexPositions[vertexCounter + 3] = x2;
            vertexPositions[vertexCounter + 4] = y2;
            vertexPositions[vertexCounter + 5] = z2;

            // SFML byte colours from 0 to 255 are turned into GL floats from 0 to 1; for example,
            // 128 becomes about 0.502.
            vertexColors[colorCounter] = color1.R / 255f;
            vertexColors[colorCounter + 1] = color1.G / 255f;
            vertexColors[colorCounter + 2] = color1.B / 255f;
            vertexColors[colorCounter + 3] = color1.A / 255f;

            vertexColors[colorCounter + 4] = color2.R / 255f;
            vertexColors[colorCounter + 5] = color2.G / 255f;
            vertexColors[colorCounter + 6] = color2.B / 255f;
            vertexColors[colorCounter + 7] = color2.A / 255f;

            // Both counters advance by two vertices: three floats per position and four per
            // colour.
            vertexCounter += VERTEXDIMENSIONS * 2;
            colorCounter += COLORDIMENSIONS * 2;
        }
    }
}
