/*
 * Collects coloured, textured triangles into the vertex, colour and texture-coordinate arrays
 * inherited from BatchManager, and draws them as GL_TRIANGLES. AddTriangle looks up the sprite by
 * name, passes its image index to OverflowCheck, and only then has AddRawVertex write the three
 * vertices and advance the shared counters. Draw binds the batch texture and runs the base draw
 * with blending switched on around it.
 */
namespace bounty1
{
    /// <summary>
    /// for dynamic meshes
    /// </summary>
    public class BatchManagerTriangles : BatchManager
    {
        public BatchManagerTriangles()
        {
            glDrawType = Tao.OpenGl.Gl.GL_TRIANGLES;
        }

        private void AddRawVertex(SpriteData sprite, SFML.Graphics.Color color, 
            float x1, float y1, float z1,
            float x2, float y2, float z2,
            float x3, float y3, float z3)
        {
            // Each triangle takes 9 position floats (x, y, z for each of three vertices), 12
            // colour floats (RGBA per vertex) and 6 texture floats (u, v per vertex), and the
            // counters advance by exactly those amounts at the end.
            vertexPositions[vertexCounter] = x1;
            vertexPositions[vertexCounter + 1] = y1;
            vertexPositions[vertexCounter + 2] = z1;

            vertexPositions[vertexCounter + 3] = x2;
            vertexPositions[vertexCounter + 4] = y2;
            vertexPositions[vertexCounter + 5] = z2;

            vertexPositions[vertexCounter + 6] = x3;
            vertexPositions[vertexCounter + 7] = y3;
            vertexPositions[vertexCounter + 8] = z3;

            int index;
            // The one colour is written to all three vertices, scaled from 0–255 bytes to 0–1
            // floats; for example R = 255 gives 1.0 and R = 128 gives about 0.502.
            for (index = 0; index < 12; index += 4)
            {
                vertexColors[colorCounter + index + 0] = color.R / 255f;
                vertexColors[colorCounter + index + 1] = color.G / 255f;
                vertexColors[colorCounter + index + 2] = color.B / 255f;
                vertexColors[colorCounter + index + 3] = color.A / 255f;
            }

            // Texture coordinates are taken from the north orientation, frame 0, of the sprite,
            // and only the first 6 values of the returned array are copied.
            float[] raw = GetTexCoord(Cardinal.north, sprite, 0);
            for (int i = 0; i < 6; i++)
            {
                vertexUVs[uvCounter + i] = raw[i];
            }

            vertexCounter += 9;
            uvCounter += 6;
            colorCounter += 12;
        }

        public void AddTriangle(string spriteName,
            float x1, float y1, float z1,
            float x2, float y2, float z2,
            float x3, float y3, float z3,
            SFML.Graphics.Color color)
        {
            var sprite = DrawManager.GetSpriteData(spriteName);
            // An unknown sprite name drops the triangle without writing anything.
            if (sprite == null) return;

            OverflowCheck(sprite.ImageIndex);

            AddRawVertex(sprite, color, x1, y1, z1, x2, y2, z2, x3, y3, z3);
        }

        /// <summary>
        /// Blending is enabled only for the duration of the base draw and disabled again
        /// afterwards.
        /// </summary>
        public override void Draw()
        {
            //bind texture
            DrawManager.BindTexture(boundTexture);

            //begin batch
            Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_BLEND);

            //execute
            base.Draw();

            //end
            Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_BLEND);
        }
    }
}
