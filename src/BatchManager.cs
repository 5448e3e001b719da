/*
 * Base class for batched OpenGL rendering. Subclasses fill three flat float arrays with positions,
 * colours and texture coordinates. Draw hands these to glDrawArrays as client-side vertex arrays,
 * using the subclass's glDrawType. OverflowCheck runs before geometry is added: it flushes the
 * batch when the arrays are nearly full or a different texture is requested, then binds that
 * texture, so each draw call uses one texture.
 */
using Tao.OpenGl;
using SFML.Graphics;

namespace bounty1
{
    public abstract class BatchManager
    {
        /// <summary>
        /// Each array holds this many floats, not vertices; 65536 floats hold 21845 three-float
        /// positions.
        /// </summary>
        protected const int MAXVERTEXNUMBER = 65536;
        protected const int VERTEXDIMENSIONS = 3;
        protected const int COLORDIMENSIONS = 4;
        protected const int UVDIMENSIONS = 2;

        protected float[] vertexPositions;
        protected float[] vertexColors;
        protected float[] vertexUVs;

        protected int vertexCounter;
        protected int uvCounter;
        protected int colorCounter;

        protected int glDrawType;
        /// <summary>
        /// -1 marks that no texture is bound yet, so the first OverflowCheck binds one.
        /// </summary>
        protected int boundTexture = -1;

        public BatchManager()
        {
            vertexPositions = new float[MAXVERTEXNUMBER];
            vertexColors = new float[MAXVERTEXNUMBER];
            vertexUVs = new float[MAXVERTEXNUMBER];
        }

        /// <summary>
        /// Returns four UV pairs for a quad's corners, rotated by one corner per direction. West
        /// and any unlisted value use the unrotated order.
        /// </summary>
        public float[] GetTexCoord(Cardinal direction, SpriteData sprite, int index)
        {
            switch (direction)
            {
                case Cardinal.north:
                    return new float[] { sprite.oglX1, sprite.oglY2, sprite.oglX1, sprite.oglY1, sprite.oglX2, sprite.oglY1, sprite.oglX2, sprite.oglY2 };
                case Cardinal.east:
                    return new float[] { sprite.oglX2, sprite.oglY2, sprite.oglX1, sprite.oglY2, sprite.oglX1, sprite.oglY1, sprite.oglX2, sprite.oglY1 };
                case Cardinal.south:
                    return new float[] { sprite.oglX2, sprite.oglY1, sprite.oglX2, sprite.oglY2, sprite.oglX1, sprite.oglY2, sprite.oglX1, sprite.oglY1 };
                case Cardinal.west:
                default:
                    return new float[] { sprite.oglX1, sprite.oglY1, sprite.oglX2, sprite.oglY1, sprite.oglX2, sprite.oglY2, sprite.oglX1, sprite.oglY2 };
            }
        }

        protected void OverflowCheck(int requestedImageIndex)
        {
            // Flushes if one more quad's colours (4 vertices of 4 floats, 16 floats in all) would
            // reach the array size.
            if (colorCounter + 4 * COLORDIMENSIONS >= MAXVERTEXNUMBER)
            {
                Draw();
            }
            if (boundTexture != requestedImageIndex)
            {
                // Pending vertices were built for the old texture, so they are drawn before the
                // new texture is bound.
                if (vertexCounter > 0)
                {
                    Draw();
                }
                boundTexture = requestedImageIndex;
                DrawManager.BindTexture(boundTexture);
            }
        }

        public virtual void Draw()
        {
            if (vertexCounter <= 0)
            {
                return;
            }
            Gl.glEnableClientState(Gl.GL_COLOR_ARRAY);
            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glEnableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
            Gl.glVertexPointer(VERTEXDIMENSIONS, Gl.GL_FLOAT, 0, vertexPositions);
            Gl.glColorPointer(COLORDIMENSIONS, Gl.GL_FLOAT, 0, vertexColors);
            Gl.glTexCoordPointer(UVDIMENSIONS, Gl.GL_FLOAT, 0, vertexUVs);
            // vertexCounter counts floats, so dividing by VERTEXDIMENSIONS gives the vertex count.
            Gl.glDrawArrays(glDrawType, 0, vertexCounter / VERTEXDIMENSIONS);
            vertexCounter = 0;
            uvCounter = 0;
            colorCounter = 0;
            Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
        }
    } //BatchManager
}
