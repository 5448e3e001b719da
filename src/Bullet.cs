/*
 * A projectile that flies straight from its start point toward a target point, blinks between
 * magenta and cyan, and marks itself for deletion when its 3000 ms lifetime runs out.
 * Universescape reads GetAngle to choose between deflection and damage.
 */
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
	public class Bullet : BaseEntity
	{
		/// <summary>
		/// Starts at zero, so the first Update already picks a color; after that the color flips
		/// every 100 ms.
		/// </summary>
		int blinkTimer;
		bool colorState;
		int lifetime;
		
		Color bulletColor;
		
		float moveAngle;
		float moveSpeed;
		
		float bulletSize = 24;
		
		public float GetAngle { get { return moveAngle; } }
		
		public Bullet(Vector2f startPos, Vector2f endPos)
		{
			moveSpeed = 2;
			moveAngle = Helpers.GetVectorAngle(startPos, endPos);
			position = startPos;
			lifetime = 3000;
			bulletSize = 24;
		}
		
		public void SetSpeed(int value)
		{
			moveSpeed = value;
		}
		
		public void SetSize(int value)
		{
			bulletSize = value;
		}
		
		public override void Update(int elapsedTime)
		{
			lifetime -= elapsedTime;
			if (lifetime <= 0)
			{
				markForDeletion = true;
				return;
			}
			
			// Movement is applied per Update call and not scaled by elapsedTime: at speed 2 the
			// bullet moves 2 units per frame whatever the frame length, while lifetime counts
			// elapsed time.
			position.X += (float)System.Math.Cos(moveAngle) * moveSpeed;
			position.Y += (float)System.Math.Sin(moveAngle) * moveSpeed;
			
			blinkTimer -= elapsedTime;
			if (blinkTimer <= 0)
			{
				blinkTimer = 100;
				colorState = !colorState;
				if (colorState)
					bulletColor = Color.Magenta;
				else
					bulletColor = Color.Cyan;
			}
			
			base.Update(elapsedTime);
		}
		
		public override void Draw3D(int elapsedTime)
		{
			DrawManager.batchManagerQuads.AddQuadSquare(position.X, position.Y, 2, bulletSize, bulletSize, bulletColor, "npc");
			base.Draw3D(elapsedTime);
		}
	}
}
