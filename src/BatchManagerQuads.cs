using Tao.OpenGl;

using SFML.Window;
using SFML.Graphics;
using Color = SFML.Graphics.Color;

namespace bounty1
{
	/// <summary>
	/// A simple batch manager to draw simple quad objects
	/// </summary>
	public class BatchManagerQuads : BatchManager
	{
		/// <summary>
		/// Base constructor that sets the drawType to Tao.OpenGl.Gl.GL_QUADS
		/// </summary>
		public BatchManagerQuads() : base()
		{
			// Each group of four vertices forms one quad, so every entry must add exactly four
			// vertices.
			glDrawType = Gl.GL_QUADS;
		}
		/// <summary>
		/// Adds the raw vertex to the batch using the passed parameters
		/// Note that this depends upon the 4 defining points that we have created
		/// I.e., this only defines
		/// 1 ---- 4
		/// |      |
		/// |      |
		/// 2 ---- 3
		/// </summary>
		private void AddRawVertex(SpriteData sprite, Color color,
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3,
			float x4, float y4, float z4)
		{
			// If all vertices are outside of the frustum, we don't have to draw them! Return!
			if (!DrawManager.PointInFrustum(x1, y1, z1) &&
			    !DrawManager.PointInFrustum(x2, y2, z2) &&
			    !DrawManager.PointInFrustum(x3, y3, z3) &&
			    !DrawManager.PointInFrustum(x4, y4, z4))
			{
				// A quad is dropped only when all four corners fall outside; a partly visible quad
				// is still added whole.
				return;
			}

			// Each quad takes 12 floats of position (4 corners x 3), matching the step of 12
			// below.
			vertexPositions[vertexCounter + 00] = x1;
			vertexPositions[vertexCounter + 01] = y1;
			vertexPositions[vertexCounter + 02] = z1;
			
			vertexPositions[vertexCounter + 03] = x2;
			vertexPositions[vertexCounter + 04] = y2;
			vertexPositions[vertexCounter + 05] = z2;
			
			vertexPositions[vertexCounter + 06] = x3;
			vertexPositions[vertexCounter + 07] = y3;
			vertexPositions[vertexCounter + 08] = z3;
			
			vertexPositions[vertexCounter + 09] = x4;
			vertexPositions[vertexCounter + 10] = y4;
			vertexPositions[vertexCounter + 11] = z4;
			
			// 4 corners x 4 channels gives 16 floats, with colors scaled from 0..255 down to 0..1.
			for (int i = 0; i < 4 * 4; i += 4)
			{
				vertexColors[colorCounter + i + 0] = color.R / 255.0f;
				vertexColors[colorCounter + i + 1] = color.G / 255.0f;
				vertexColors[colorCounter + i + 2] = color.B / 255.0f;
				vertexColors[colorCounter + i + 3] = color.A / 255.0f;
			}
			
			// Always uses the north orientation and frame 0, so rotation comes only from the
			// vertex positions.
			float[] uvCoords = GetTexCoord(Cardinal.north, sprite, 0);
			for (int i = 0; i < 8; ++i)
			{
				vertexUVs[uvCounter + i] = uvCoords[i];
			}
			
			// These steps must match the per-quad sizes written above, or the arrays drift out of
			// step.
			vertexCounter += 12;
			uvCounter += 8;
			colorCounter += 16;
		}
		/// <summary>
		/// Adds a quad defined by its 4 vertices, with no rotation.
		/// </summary>
		public void AddQuad(string spriteName, float x1, float y1, float z1,float x2, float y2, float z2,float x3, float y3, float z3,float x4, float y4, float z4, Color color)
		{
			// If all vertices are outside of the frustum, we don't have to draw them! Return!
			if (!DrawManager.PointInFrustum(x1, y1, z1) &&
			    !DrawManager.PointInFrustum(x2, y2, z2) &&
			    !DrawManager.PointInFrustum(x3, y3, z3) &&
			    !DrawManager.PointInFrustum(x4, y4, z4))
			{
				return;
			}

			SpriteData sprite = DrawManager.GetSpriteData(spriteName);
			if (sprite == null)
			{
				return;
			}

			// Runs before any vertex is written, keeping a quad's vertices together with its own
			// texture.
			OverflowCheck(sprite.ImageIndex);

			AddRawVertex(sprite, color, x1, y1, z1, x2, y2, z2, x3, y3, z3, x4, y4, z4);
		}
		/// <summary>
		/// Adds a quad around the passed parameters.
		/// </summary>
		public void AddQuadSquare(float x, float y, float z, float sizeX, float sizeY, Color color, string spritename)
		{
			// Corners go in the order top-left, bottom-left, bottom-right, top-right around the
			// centre, matching the winding in AddRawVertex.
			AddQuad(spritename, x - sizeX / 2.0f, y - sizeY / 2.0f, z,
			        x - sizeX / 2.0f, y + sizeY / 2.0f, z,
			        x + sizeX / 2.0f, y + sizeY / 2.0f, z,
			        x + sizeX / 2.0f, y - sizeY / 2.0f, z, color);
		}
		/// <summary>
		/// Adds a quad with rotation applied.
		/// </summary>
		public void AddBatchQuadRotated(float x, float y, float z, float sizeX, float sizeY, float rotation, Color color, string spritename)
		{
			SpriteData spriteData = DrawManager.GetSpriteData(spritename);
			if (spriteData == null)
			{
				return;
			}

			OverflowCheck(spriteData.ImageIndex);

			// Corners are built around the origin so the rotation turns the quad about its own
			// centre before it is moved to x, y.
			float x1 = 0.0f - sizeX / 2.0f;
			float y1 = 0.0f - sizeY / 2.0f;
			float z1 = 0.0f;
			float x2 = 0.0f - sizeX / 2.0f;
			float y2 = 0.0f + sizeY / 2.0f;
			float z2 = 0.0f;
			float x3 = 0.0f + sizeX / 2.0f;
			float y3 = 0.0f + sizeY / 2.0f;
			float z3 = 0.0f;
			float x4 = 0.0f + sizeX / 2.0f;
			float y4 = 0.0f - sizeY / 2.0f;
			float z4 = 0.0f;

			Helpers.RotateYaw(x1, y1, z1, rotation, out x1, out y1, out z1);
			Helpers.RotateYaw(x2, y2, z2, rotation, out x2, out y2, out z2);
			Helpers.RotateYaw(x3, y3, z3, rotation, out x3, out y3, out z3);
			Helpers.RotateYaw(x4, y4, z4, rotation, out x4, out y4, out z4);


			// z is passed unchanged, so the rotated z values are not used.
			AddQuad(spritename, x + x1, y + y1, z, x + x2, y + y2, z, x + x3, y + y3, z, x + x4, y + y4, z, color);
		}
		/// <summary>
		/// Calls the draw call for vertices that have been added to the batch
		/// </summary>
		public override void Draw()
		{
			DrawManager.BindTexture(boundTexture);
			// Blending is turned on only for this draw and off afterwards, so other batches are
			// not drawn blended.
			Gl.glEnable(Gl.GL_BLEND); // Apply transperancy
			base.Draw();
			Gl.glDisable(Gl.GL_BLEND);
		}
	}
}
