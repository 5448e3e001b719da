/*
 * Builds a text batch. Glyph metrics for character codes 32 to 125 are read once from the bold
 * font at size 24, and each string is laid out as one textured quad per character in the base
 * batch's vertex, colour and UV arrays. Initialize must run before any AddString call, because it
 * fills the offset, size and UV tables and fetches the glyph texture. AddStringFitWidth derives a
 * scale and defers to AddString, which computes alignment shifts and walks the characters through
 * AddChar and AddVertex. Draw binds the glyph texture and enables blending around the base draw.
 */
using SFML.Graphics;
using SFML.Window;
using Tao.OpenGl;

namespace bounty1
{
    public class BatchManagerText : BatchManager
    {
        //ASCII character 32 - 125
        private const int FONTSIZE = 24;
        /// <summary>
        /// 94 entries cover codes 32 through 125; a character's table index is its code minus
        /// CHAROFFSET, so text must stay inside that range.
        /// </summary>
        private const int CHARAMOUNT = 94;
        private const int CHAROFFSET = 32;
        /// <summary>
        /// Width in pixels given to the space character, which is table index 0.
        /// </summary>
        private const int SPACESIZE = 6;

        private Texture fontTextures;
        private Font font;
        
        /// <summary>
        /// Left and Top hold the glyph's texture origin, while Width and Height are reused to hold
        /// its right and bottom edges; all four end up normalized to 0–1.
        /// </summary>
        private FloatRect[] uvCoords;
        private Vector2i[] sizes;
        private Vector2i[] offsets;
        /// <summary>
        /// Height used for vertical alignment: the smallest capital-letter glyph height.
        /// </summary>
        private float fontHeight;

        public BatchManagerText() : base()
        {
    
        }

        public void Initialize()
        {
            // Quads match the four vertices AddVertex writes per character.
            glDrawType = Gl.GL_QUADS;

            offsets = new Vector2i[CHARAMOUNT];
            sizes = new Vector2i[CHARAMOUNT];
            uvCoords = new FloatRect[CHARAMOUNT];
            font = TextManager.GetFont(Fonts.bold);

            for (int i = 0; i < CHARAMOUNT; i++)
            {
                // Table slot i is character code i + 32, e.g. i = 33 is 'A'.
                Glyph glyph = font.GetGlyph((uint)(i + CHAROFFSET), FONTSIZE, false);
                uvCoords[i].Left = glyph.TextureRect.Left;
                uvCoords[i].Top = glyph.TextureRect.Top;
                // Stores the right edge, not the width: a rect at left 10 with width 12 gives 22
                // here.
                uvCoords[i].Width = glyph.TextureRect.Left + glyph.TextureRect.Width;
                uvCoords[i].Height = glyph.TextureRect.Top + glyph.TextureRect.Height;
                sizes[i].X = glyph.Bounds.Width;
                sizes[i].Y = glyph.Bounds.Height;
                offsets[i].X = glyph.Bounds.Left;
                offsets[i].Y = glyph.Bounds.Top;
            }

            // Fetched after all 94 glyphs have been requested, so the size used for normalizing is
            // read once they are all in place.
            fontTextures = font.GetTexture(FONTSIZE);

            float fontTextureWidth = fontTextures.Size.X;
            float fontTextureHeight= fontTextures.Size.Y;

            for (int i = 0; i < CHARAMOUNT; i++)
            {
                // Pixel to UV conversion: on a 256-pixel-wide texture, a 22-pixel right edge
                // becomes 22/256 ≈ 0.086.
                uvCoords[i].Left /= fontTextureWidth;
                uvCoords[i].Top /= fontTextureHeight;
                uvCoords[i].Width /= fontTextureWidth;
                uvCoords[i].Height /= fontTextureHeight;
            }

            //fixed width for space character.
            sizes[0].X = SPACESIZE;

            float smallestY = float.MaxValue;
            //font height is the smallest height of the capital letters, this way each row is at the same height
            for (int i = 'A'; i < 'Z'+1; i++)
            {
                if (sizes[i - CHAROFFSET].Y < smallestY)
                {
                    smallestY = sizes[i - CHAROFFSET].Y;
                }
            }

            fontHeight = smallestY;
        }

        /// <summary>
        /// Scales a string so its unscaled sum of offsets and widths equals fitWidth: with 200
        /// units of offsets and widths and fitWidth 100, the scale is 0.5. Empty or null text is
        /// logged and nothing is added.
        /// </summary>
        public void AddStringFitWidth(string text, Color color, float x, float y, float z, TextAlign alignment, float fitWidth)
        {
            if (string.IsNullOrEmpty(text))
            {
                Helpers.WriteLogError("batchmanagertext: empty/null string.");
                return;
            }

            float width = 0f;

            for (int i = 0; i < text.Length; i++)
            {
                int index = text[i] - CHAROFFSET;
                width += offsets[index].X;
                width += sizes[index].X;
            }

            float scale = fitWidth / width;
            AddString(text, color, scale, x, y, z, alignment);            
        }

        /// <summary>
        /// Sums each character's left offset and width at the given scale to get the line width,
        /// turns the alignment into x and y shifts, then places characters left to right. Left
        /// alignment leaves x unshifted and bottom alignment leaves y unshifted. Text must be
        /// non-null here; an empty string adds nothing.
        /// </summary>
        public void AddString(string text, Color color, float scale, float x, float y, float z, TextAlign alignment)
        {
            float offsetX = 0f;
            float offsetY = 0f;
            float width = 0f;

            for (int i = 0; i < text.Length; i++)
            {
                int index = text[i] - CHAROFFSET;
                width += offsets[index].X * scale;
                width += sizes[index].X * scale;
            }

            if (alignment == TextAlign.rightBottom || alignment == TextAlign.rightCenter || alignment == TextAlign.rightTop)
            {
                // Right alignment moves the whole line back by its width, so x marks the line's
                // end; centre alignment uses half, e.g. width 120 gives -60.
                offsetX = -width;
            }
            else if (alignment == TextAlign.centerBottom || alignment == TextAlign.centerCenter || alignment == TextAlign.centerTop)
            {
                offsetX = -width / 2f;
            }
            
            if (alignment == TextAlign.leftTop || alignment == TextAlign.centerTop || alignment == TextAlign.rightTop)
            {
                // Top and centre alignment shift by the scaled capital height, or half of it.
                // Because fontHeight is used rather than each glyph's own height, every character
                // in the line shares the shift.
                offsetY = -fontHeight * scale;
            }
            else if (alignment == TextAlign.leftCenter || alignment == TextAlign.centerCenter || alignment == TextAlign.rightCenter)
            {
                offsetY = -fontHeight / 2f * scale;
            }

            float currentOffsetX = 0f;

            for (int i = 0; i < text.Length; i++)
            {
                int index = text[i] - CHAROFFSET;
                // Each glyph's left offset is added before the glyph is placed and its width
                // after, matching the width sum above.
                currentOffsetX += offsets[index].X * scale;
                AddChar(index, currentOffsetX, color, scale, x, y, z, offsetX, offsetY);
                currentOffsetX += sizes[index].X * scale;
            }
        }

        /// <summary>
        /// i is a table index, not a character code. The quad's top-left corner is the line origin
        /// plus the running offset and alignment shift, and the quad extends width along x and
        /// height toward smaller y.
        /// </summary>
        private void AddChar(int i, float horizontalOffset, Color color, float scale, float positionX, float positionY, float positionZ, float offsetX, float offsetY)
        {
            float x = positionX + horizontalOffset + offsetX;
            float y = positionY - offsets[i].Y * scale + offsetY; //offsets[i].Y is character top measured from origin. Characters look weird vertically because of this.
            float z = positionZ;
            
            float width = sizes[i].X * scale;
            float height = sizes[i].Y * scale;

            // Corners go top-left, bottom-left, bottom-right, top-right, and the UV corners below
            // follow the same order.
            AddVertex(color,
                     x, y, z,
                     x, y - height, z,
                     x + width, y - height, z,
                     x + width, y, z,
                     uvCoords[i].Left, uvCoords[i].Top,
                     uvCoords[i].Width, uvCoords[i].Height);
        }
        
        /// <summary>
        /// Appends one quad: 4 vertices of 3 position floats, 4 RGBA colours and 4 UV pairs. It
        /// then advances the shared counters by 12, 16 and 8 so the next quad starts after this
        /// one.
        /// </summary>
        private void AddVertex(Color color, float x1, float y1, float z1, float x2, float y2, float z2, float x3, float y3, float z3, float x4, float y4, float z4, 
            float left, float top, float right, float bottom)
        {
            // The base capacity check runs before any slot is written.
            OverflowCheck(-1);

            vertexPositions[vertexCounter + 0] = x1;
            vertexPositions[vertexCounter + 1] = y1;
            vertexPositions[vertexCounter + 2] = z1;

            vertexPositions[vertexCounter + 3] = x2;
            vertexPositions[vertexCounter + 4] = y2;
            vertexPositions[vertexCounter + 5] = z2;

            vertexPositions[vertexCounter + 6] = x3;
            vertexPositions[vertexCounter + 7] = y3;
            vertexPositions[vertexCounter + 8] = z3;

            vertexPositions[vertexCounter + 9] = x4;
            vertexPositions[vertexCounter + 10] = y4;
            vertexPositions[vertexCounter + 11] = z4;

            for (int i = 0; i < 16; i += 4)
            {
                // Byte channels become 0–1 floats, e.g. 255 becomes 1.0; the same colour goes to
                // all four vertices.
                vertexColors[colorCounter + i + 0] = color.R / 255f;
                vertexColors[colorCounter + i + 1] = color.G / 255f;
                vertexColors[colorCounter + i + 2] = color.B / 255f;
                vertexColors[colorCounter + i + 3] = color.A / 255f;
            }

            vertexUVs[uvCounter + 0] = left;
            vertexUVs[uvCounter + 1] = top;

            vertexUVs[uvCounter + 2] = left;
            vertexUVs[uvCounter + 3] = bottom;

            vertexUVs[uvCounter + 4] = right;
            vertexUVs[uvCounter + 5] = bottom;

            vertexUVs[uvCounter + 6] = right;
            vertexUVs[uvCounter + 7] = top;

            vertexCounter += 12;
            uvCounter += 8;
            colorCounter += 16;
        }

        public override void Draw()
        {
            // The texture is bound before the base draw, and blending is switched off afterwards
            // so it does not carry over to later draws.
            Texture.Bind(fontTextures);
            Gl.glEnable(Gl.GL_BLEND);
            base.Draw();            
            Gl.glDisable(Gl.GL_BLEND);
        }

    }
}
