/*
 * Runs a fixed pool of 16384 reusable particles. Each one moves in a straight line from a start
 * point to an end point while its colour and size blend between two values over its lifetime.
 * AddGenericParticle claims the first inactive slot found by a linear scan, and a particle frees
 * its own slot once its progress reaches 1. Update and Draw visit the whole pool on each call, and
 * inactive particles return at once. Netbook mode blocks adding and drawing, but Update still
 * runs.
 */
using SFML.Window;
using SFML.Graphics;
using SFML.Audio;
using Tao.OpenGl;

namespace bounty1
{
	public static class ParticleManager
	{
		//Constants
		const int MAXPARTICLES = 16384;
		
		//Attributes
		private static Particle[] particles;
		
		//Accessors
		private static float randomAngle { get { return Helpers.RandFloat(-6.0f, 6.0f); } }
		
		public static void Initialize()
		{
			particles = new Particle[MAXPARTICLES];
			
			for (int i = 0; i < MAXPARTICLES; i++)
			{
				particles[i] = new Particle();
			}
		}
		
		public static void Update(int elapsedTime)
		{
			for (int i = 0; i < MAXPARTICLES; i++)
			{
				particles[i].Update(elapsedTime);
			}
		}
		
		public static void AddGenericParticle(
		    string img, float lifetime, Color startcolor, Color endcolor,
		    int startsize, int endsize, float rot, float rotatespeed,
		    float startX, float startY, float startZ, float endX, float endY, float endZ)
		{
			if (Globals.optionsData.isNetbookMode)
			{
				//Don't do particles for netbooks.
				return;
			}
			
			int availindex = GetAvailableParticle();
			
			// When the pool is full, the new particle is dropped instead of replacing an old one,
			// and each such call logs a warning.
			if (availindex < 0)
			{
				Helpers.WriteLog("Warning: maximum particle count exceeded.");
				return;
			}
			
			particles[availindex].Activate(img, lifetime,
			                               startcolor, endcolor,
			                               startsize, endsize,
			                               rot, rotatespeed,
			                               startX, startY, startZ,
			                               endX, endY, endZ);
		}
		
		public static int GetAvailableParticle()
		{
			for (int i = 0; i < MAXPARTICLES; i++)
			{
				if (!particles[i].isactive)
				{
					return i;
				}
			}
			
			return -1;
		}
		
		public static void Reset()
		{
			for (int i = 0; i < MAXPARTICLES; i++)
			{
				// Only clears the active flag. The stale fields get overwritten by the next
				// Activate.
				particles[i].Reset();
			}
		}
		
		public static void Draw()
		{
			if (Globals.optionsData.isNetbookMode)
			{
				//Don't do particles for netbooks.
				return;
			}
			
			for (int i = 0; i < MAXPARTICLES; i++)
			{
				particles[i].Draw();
			}
		}
	}
	
	class Particle
	{
		string image;
		
		float lifeMax;
		float lifeTransition;
		
		Color color;
		Color startColor;
		Color endColor;
		
		int startSize, endSize, size;
		
		float rotation;
		float rotateSpeed;
		
		float positionX, positionY;
		float originPositionX, originPositionY;
		float targetPositionX, targetPositionY;
		
		bool isActive;
		public bool isactive { get { return isActive; } }
		
		public Particle()
		{
			
		}
		
		public void Activate(string img, float lifetime,
		                     Color startcolor, Color endcolor,
		                     int startsize, int endsize, float rot, float rotatespeed,
		                     float startX, float startY, float startZ,
		                     float endX, float endY, float endZ)
		{
			isActive = true;
			lifeTransition = 0;
			
			image = img;

			lifeMax = lifetime;
			startColor = startcolor;
			endColor = endcolor;
			color = startcolor;
			
			startSize = startsize;
			endSize = endsize;
			size = startsize;
			
			rotation = rot;
			rotateSpeed = rotatespeed;
			
			positionX = startX;
			positionY = startY;
			
			originPositionX = startX;
			originPositionY = startY;
			
			targetPositionX = endX;
			targetPositionY = endY;
		}
		
		public void Reset()
		{
			isActive = false;
		}
		
		public void Update(int elapsedTime)
		{
			if (!isActive)
				return;
			
			// Progress grows each call by GetDelta's share of lifeMax, then is clamped. Once it
			// reaches 1.0, the particle ends on its end colour, size and position and deactivates
			// below.
			lifeTransition = Helpers.Clamp(lifeTransition + Helpers.GetDelta(elapsedTime, lifeMax));
			
			color = Helpers.Lerp(startColor, endColor, lifeTransition);
			// The size is truncated to an int, so halfway between 10 and 15 gives 12.
			size = (int)Helpers.Lerp(startSize, endSize, lifeTransition);
			
			rotation += rotateSpeed * elapsedTime;
			
			positionX = Helpers.Lerp(originPositionX, targetPositionX, lifeTransition);
			positionY = Helpers.Lerp(originPositionY, targetPositionY, lifeTransition);
			
			if (lifeTransition >= 1.0f)
				isActive = false;
		}
		
		public void Draw()
		{
			if (!isActive)
				return;
			
			// Each active particle adds one square to the shared quad batch, at depth 1.0 with its
			// current colour and size.
			DrawManager.batchManagerQuads.AddQuadSquare(
				positionX,
				positionY,
				1.0f,
				size,
				size,
				color,
				image);
		}
	}
}
