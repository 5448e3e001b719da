/*
 * Holds the 3D view's position and rotation and eases them toward targets set by MoveTransition
 * and AngleTransition. Once both transitions finish, Update also handles reset, wheel zoom, screen
 * shake and Control-drag rotation. Position is the negated world point the view centres on plus a
 * negative Z height, because Universescape's Draw3D rotates by Angle and translates by Position
 * directly. SetCamData sets the reset point to the centre of a set of road vertices. Transitions
 * only progress while Update keeps being called.
 */
using System;

using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
	public class Camera
	{
		const float PI_TIMES_180 = 180 * (float)Math.PI;
		
		const int DEFAULTHEIGHT = 512;
		const float CAMSPEED = 0.8f;
		const int ZOOM_STEPAMOUNT = 512;
		const int ZOOM_CLOSEST = 256;
		
		bool debugShakeOff = false;
		
		/// <summary>
		/// Duration handed to Helpers.Transition. MoveTransition sets 1000, and the wheel zoom code
		/// overrides it to 150 right after, so wheel zooms use the short duration and other moves
		/// the long one. Angle transitions use whichever value was set last.
		/// </summary>
		int ZOOM_TIME = 150;
		
		Vector3f position;
		Vector3f angle;
		
		/// <summary>
		/// A value below 1 means a transition is running; the constructor sets 1 so none runs at
		/// start.
		/// </summary>
		float positionTransition;
		Vector3f startPosition;
		Vector3f endPosition;
		
		float angleTransition;
		Vector3f startAngle;
		Vector3f endAngle;
		
		Vector2i centerPoint;
		
		int shakeTimer = 0;
		float shakeAmount = 0;
		Vector2f shakeVector;
		
		public Vector3f Position { get { return position; } }
		public Vector3f Angle { get { return angle; } }
		
		public Camera()
		{
			positionTransition = 1;
			startPosition = new Vector3f(0, 0, 0);
			endPosition = new Vector3f(0, 0, 0);
			
			position = new Vector3f(0, 0, -DEFAULTHEIGHT);
			// An X angle of 90 means no tilt, since Draw3D rotates by Angle.X - 90.
			angle = new Vector3f(90, 0, 0);
			angleTransition = 1;
		}
		
		void ResetCamera()
		{
			AudioManager.PlaySound("whoosh");
			MoveTransition(centerPoint.X, centerPoint.Y, -DEFAULTHEIGHT);
			AngleTransition(90, 0, 0);
		}
		
		public void SetCamData(Vertex[] roads)
		{
			float minX = int.MaxValue;
			float maxX = -1;
			float minY = int.MaxValue;
			float maxY = -1;
			
			for (int v = 0; v < roads.Length; v++)
			{
				Vector2f pos = roads[v].Position;
				if (pos.X < minX) minX = pos.X;
				if (pos.X > maxX) maxX = pos.X;
				if (pos.Y < minY) minY = pos.Y;
				if (pos.Y > maxY) maxY = pos.Y;
			}
			
			centerPoint = new Vector2i();
			// The midpoint of the roads: for X from 100 to 300 it gives -200.
			centerPoint.X = (int)(((maxX + minX) / 2));
			centerPoint.Y = (int)(((maxY + minY) / 2));
			// Negated because Position holds the inverse of the world point the view centres on.
			centerPoint.X = -centerPoint.X;
			centerPoint.Y = -centerPoint.Y;

			ResetCamera();
		}
		
		public void SetPosition(float x, float y, float z)
		{
			position.X = x;
			position.Y = y;
			position.Z = z;
		}
		
		public void MoveTransition(int x, int y, int z)
		{
			positionTransition = 0;
			startPosition.X = (int)position.X;
			startPosition.Y = (int)position.Y;
			startPosition.Z = (int)position.Z;
			endPosition.X = x;
			endPosition.Y = y;
			endPosition.Z = z;
			// Z is clamped to no higher than -256: from -512, one wheel-up step would give 0,
			// which becomes -256. There is no lower bound when zooming out.
			if (endPosition.Z > -ZOOM_CLOSEST)
				endPosition.Z = -ZOOM_CLOSEST;
			ZOOM_TIME = 1000;
		}
		
		public void AngleTransition(float x, float y, float z)
		{
			angleTransition = 0;
			startAngle = new Vector3f(Angle.X, Angle.Y, Angle.Z);
			endAngle = new Vector3f(x, y, z);
		}
		
		public Vector2f GetShakeVector { get { return shakeVector; } }
		
		public void DoShake(int time, float amount)
		{
			if (debugShakeOff) return;
			
			shakeTimer = time;
			shakeAmount = amount;
		}
		
		public void Update(int elapsedTime)
		{
			if (positionTransition < 1)
			{
				positionTransition = Helpers.Transition(elapsedTime, positionTransition, ZOOM_TIME);
				position.X = Helpers.Lerp(startPosition.X, endPosition.X, positionTransition);
				position.Y = Helpers.Lerp(startPosition.Y, endPosition.Y, positionTransition);
				position.Z = Helpers.Lerp(startPosition.Z, endPosition.Z, positionTransition);
			}
			
			if (angleTransition < 1)
			{
				angleTransition = Helpers.Transition(elapsedTime, angleTransition, ZOOM_TIME);
				angle.X = Helpers.Lerp(startAngle.X, endAngle.X, angleTransition);
				angle.Y = Helpers.Lerp(startAngle.Y, endAngle.Y, angleTransition);
				angle.Z = Helpers.RadianToDegree(Helpers.TurnToFaceTransition(
							Helpers.DegreeToRadian(startAngle.Z), 
							Helpers.DegreeToRadian(endAngle.Z), angleTransition));
			}
			
			// While either transition runs, input, shake and manual rotation are skipped; the
			// shake timer does not count down and the shake vector keeps its last value.
			if (positionTransition < 1 || angleTransition < 1) return;
			
			//Reset position and rotation;
			if (InputManager.PressKey(Keyboard.Key.Back) || InputManager.MouseMiddleClick)
			{
				ResetCamera();
			}
			
			//Zooms;
			if (InputManager.MouseWheelDown)
			{
				MoveTransition((int)position.X, (int)position.Y, (int)position.Z - ZOOM_STEPAMOUNT);
				ZOOM_TIME = 150;
			}
			
			if (InputManager.MouseWheelUp)
			{
				MoveTransition((int)position.X, (int)position.Y, (int)position.Z + ZOOM_STEPAMOUNT);
				ZOOM_TIME = 150;
			}
			
			shakeTimer -= elapsedTime;
			if (shakeTimer > 0)
			{
				// Horizontal shake is a quarter of the vertical: an amount of 8 gives X in -2..2
				// and Y in -8..8.
				shakeVector.X = Helpers.RandFloat(-shakeAmount / 4, shakeAmount / 4);
				shakeVector.Y = Helpers.RandFloat(-shakeAmount, shakeAmount);
			}
			else
			{
				shakeVector = new Vector2f(0, 0);
			}
			
			if (InputManager.HoldKey(Keyboard.Key.LControl))
			{
				// Mouse movement turns heading (Z) and pitch (X) directly in degrees; the checks
				// after it keep the heading wrapped into 0..360 and the pitch within ±89.99.
				angle.Z += InputManager.MouseDelta.X;
				angle.X += InputManager.MouseDelta.Y;
				
				//bounds check
				if (angle.Z < 0) angle.Z += 360;
				if (angle.Z > 360) angle.Z -= 360;
				if (angle.X > 89.99f) angle.X = 89.99f;
				if (angle.X < -89.99f) angle.X = -89.99f;
			}
		}
	}
}
