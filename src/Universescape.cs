/*
 * The space map screen. Its constructor creates the ship, a hidden player bound to it, spaced-out
 * planets, a bounty station, a gas station, a warp gate, background stars and ten bounty jobs, and
 * publishes several of these through Globals. Each frame it keeps the camera on the player, checks
 * bullet hits, updates and prunes entities, and finds the dockable under the ship for the Land
 * button. It draws the scene through OpenGL transforms taken from the camera, and skips updating
 * and drawing while a Planetscape is in the stack.
 */
using System;
using System.Collections.Generic;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
	public class Universescape : Screen
	{
		private const int MAXPLANETS = 8;
		private const int UNIVERSESIZE = 2048;
		private const int PLANETGAP = 1024;
		
		public Camera GetCamera { get { return camera; } }
		/// <summary>
		/// GetEntities returns a copy as an array; GetEntityList exposes the live list, so changes
		/// made through it affect this screen.
		/// </summary>
		public BaseEntity[] GetEntities { get { return entities.ToArray(); } }
		public List<BaseEntity> GetEntityList { get { return entities; } }
		/// <summary>
		/// Returns the first entity whose exact type is WarpGate, or (0, 0) when there is none;
		/// subclasses do not match.
		/// </summary>
		public Vector2f GetWarpGatePosition 
		{ get { 
				for (int i = 0; i < entities.Count; i++)
				{ 
					if (entities[i].GetType() == typeof(WarpGate))
					{
						return entities[i].GetPosition;
					}
				}
				return new Vector2f(); 
			} 
		}
		
		bool debugBountyHunt = false;
		bool debugSpawnBaddie = false;
		
		Camera camera;
		int[] oglMousePos;
		List<BaseEntity> entities;
		List<MenuButton> buttons;
		
		Vector3f[] starPositions;
		
		int collisionTimer = 0;
		
		/// <summary>
		/// Index into entities of the hovered Planet or GasStation, or -1; it is recomputed in
		/// every UpdateInput.
		/// </summary>
		int hoverPlanetIndex = -1;
		int lastHoverPlanetIdx = 0;
		
		/// <summary>
		/// While positive, Draw3D clears the ship's trails each frame and counts this down.
		/// </summary>
		public int clearTrailTimer = 0;
		
		public Universescape()
		{
			// Globals are set before entities are created, and the player must exist before
			// DoZoomOut, which reads its position.
			Globals.universescape = this;
			Globals.nameGenerator = new NameGenerator();
			
			entities = new List<BaseEntity>();
			camera = new Camera();
			
			Ship s = new Ship();
			Globals.ship = s;
			entities.Add(s);
			
			Player p = new Player();
			entities.Add(p);
			Globals.player = p;
			p.SetVisible(false);
			p.Bind(s);
			
			Vector2f[] planetsPositions = GeneratePlanetPositions(MAXPLANETS);
			
			for (int pp = 0; pp < planetsPositions.Length; pp++)
			{
				Planet planet = new Planet();
				planet.SetPositionAbsolute(planetsPositions[pp]);
				entities.Add(planet);
			}
			
			// The station goes on the first planet in the list, before the gas station and warp
			// gate are placed away from all planets.
			AddBountystation();
			
			AddDockable(new GasStation());
			
			AddDockable(new WarpGate());
			
			AddStars();
			
			DoZoomOut();
			
			buttons = new List<MenuButton>();
			MenuButton b0 = new MenuButton((int)Globals.screenManager.App.Size.X/2, (int)Globals.screenManager.App.Size.Y - 80, 250, 70, OnClickLand);
			b0.SetName("LAND");
			buttons.Add(b0);
			
			Globals.buddies = new List<NPC_Buddy>();
			
			Globals.bountyjobs = new List<BountyJob>();
			for (int i = 0; i < 10; i++)
			{
				BountyJob job = new BountyJob();
				Globals.bountyjobs.Add(job);
			}
			
			// Jobs are ordered from lowest to highest bounty.
			Globals.bountyjobs.Sort((job1, job2)=> job1.GetBounty.CompareTo(job2.GetBounty));

			Listener.GlobalVolume = Globals.optionsData.soundVolume;
			
			StartPlanetAudio();
			
			if (debugSpawnBaddie)
			{
				NPC_Ship_Baddie baddie = new NPC_Ship_Baddie(null);
				entities.Add(baddie);
				
				NPC_Ship_Buddy buddy = new NPC_Ship_Buddy();
				entities.Add(buddy);
			}
		}
		
		public void StartPlanetAudio()
		{
			for (int i = 0; i < entities.Count; i++)
			{
				if (entities[i].GetType() == typeof(Planet))
				{
					((Planet)entities[i]).StartAudio();
				}
			}
		}
		
		/// <summary>
		/// Stars are 512 random points with X and Y within ±4096 and Z between -8192 and -512, kept
		/// in their own array and drawn as points.
		/// </summary>
		void AddStars()
		{
			List<Vector3f> list = new List<Vector3f>();
			
			for (int i = 0; i < 512; i++)
			{
				Vector3f pos = new Vector3f(Helpers.RandInt(-UNIVERSESIZE * 2, UNIVERSESIZE * 2), Helpers.RandInt(-UNIVERSESIZE * 2, UNIVERSESIZE * 2), Helpers.RandInt((-UNIVERSESIZE * 2) * 2, -UNIVERSESIZE / 4));
				list.Add(pos);
			}

			starPositions = list.ToArray();
		}
		
		void AddBountystation()
		{
			//find Planet Index
			int planetIdx = -1;

			for (int i = 0; i < entities.Count; i++)
			{
				if (entities[i].GetType() == typeof(Planet))
				{
					planetIdx = i;
					break;
				}
			}
			
			if (planetIdx < 0) return;
			
			((Planet)entities[planetIdx]).AddBountystation();
		}
		
		/// <summary>
		/// Rejection sampling: a random point within ±2048 is kept only if it passes the distance
		/// test against every point kept so far. This stops when count is reached or 16384 attempts
		/// are used, so fewer positions can come back.
		/// </summary>
		Vector2f[] GeneratePlanetPositions(int count)
		{
			int universeSize = UNIVERSESIZE;
			List<Vector2f> planetsPositions = new List<Vector2f>();
			
			for (int infinityLoopPreventor = 0; infinityLoopPreventor < 16384; infinityLoopPreventor++)
			{
				Vector2i coord = new Vector2i(Helpers.RandInt(-universeSize, universeSize), Helpers.RandInt(-universeSize, universeSize));
				
				//If too close no good
				bool skip = false;
				for (int cc = 0; cc < planetsPositions.Count; cc++)
				{
					if (Helpers.GetDistanceFast(coord.X, coord.Y, 
												(int)planetsPositions[cc].X, (int)planetsPositions[cc].Y, PLANETGAP) < PLANETGAP)
					{
						skip = true;
						break;
					}
				}
	
				if (!skip)
				{
					planetsPositions.Add(new Vector2f(coord.X, coord.Y));
					
					if (planetsPositions.Count >= count)
						break;
				}
			}
			
			return planetsPositions.ToArray();
		}
		
		public void DoZoomOut()
		{
			// Snaps the camera low over the player at height 128, then eases it out to 2048 over
			// MoveTransition's 1000 duration. The coordinates are negated because Draw3D
			// translates by the camera position.
			camera.SetPosition(-(int)Globals.player.GetPosition.X, -(int)Globals.player.GetPosition.Y, -128);
			camera.MoveTransition(-(int)Globals.player.GetPosition.X, -(int)Globals.player.GetPosition.Y, -UNIVERSESIZE);
		}

		void AddDockable(Dockable dockable)
		{
			// Up to 131072 random spots are tried, and a spot is rejected if it lies within 1024
			// of any Planet, GasStation or WarpGate. If none fits, the failure is logged and the
			// dockable is not added.
			for (int infinityLoopPreventor = 0; infinityLoopPreventor < 131072; infinityLoopPreventor++)
			{
				Vector2f pos = new Vector2f(Helpers.RandInt(-UNIVERSESIZE, UNIVERSESIZE), Helpers.RandInt(-UNIVERSESIZE, UNIVERSESIZE));
				
				bool skip = false;
				for (int p = 0; p < entities.Count; p++)
				{
					if (entities[p].GetType() == typeof(Planet) ||
					    entities[p].GetType() == typeof(GasStation) || 
					    entities[p].GetType() == typeof(WarpGate))
					{
						if (Helpers.GetDistance2D(entities[p].GetPosition, pos) < PLANETGAP) 
						{
							skip= true;
							break;
						}
					}
				}
				
				if (!skip)
				{
					dockable.SetPositionAbsolute(pos);
					entities.Add(dockable);
					return;
				}
			}
			Helpers.WriteLog("ERROR: AddDockable() failed.");
		}
		
		void OnClickLand(object sender, EventArgs e)
		{				
			// The Land button does nothing unless a dockable is hovered.
			if (hoverPlanetIndex < 0) return;

			AudioManager.PlaySound("spaceland");
			
			//stop warpgates from playing their audio
			for (int i = 0; i < entities.Count; i++) 
			{
				if (entities[i].GetType() == typeof(WarpGate))
				{
					((WarpGate)entities[i]).StopSound();
				}
			}
			
			// hoverPlanetIndex is set only for Planet or GasStation entities, so anything that
			// reaches the else branch is a Planet.
			if (entities[hoverPlanetIndex].GetType() == typeof(GasStation))
			{
				//init station
				Globals.ship.SetVelocity(new Vector2f(0, 0));
				Screenmanager.AddScreen(new SpaceStation(entities[hoverPlanetIndex].GetPosition));
				return;
			}
			else
			{
				//init planet
				Planetscape planetscape = new Planetscape((Planet)entities[hoverPlanetIndex]);
				Screenmanager.AddScreen(planetscape);
				planetscape.EnterPlanet((Planet)entities[hoverPlanetIndex]);

				//stop planet audio
				for (int p = 0; p < entities.Count; p++)
				{
					if (entities[p].GetType() == typeof(Planet))
					{
						((Planet)entities[p]).StopAudio();
					}
				}
			}
		}
		
		public override void Update(int elapsedTime)
		{
			if (Screenmanager.GetScreenInStack("Planetscape")) return;
			
			//attach camera to player;
			camera.SetPosition(-(int)Globals.player.GetPosition.X, -(int)Globals.player.GetPosition.Y, (int)camera.Position.Z);
			
			// Collision runs before the entity loop, so bullets it marks are removed in this same
			// frame; entities that mark themselves in Update are removed on the next frame.
			UpdateCollision(elapsedTime);
			
			// Reverse iteration keeps RemoveAt from skipping the element after a removed one.
			for (int i = entities.Count - 1; i >= 0; i--)
			{
				if (entities[i].markForDeletion)
					entities.RemoveAt(i);
				else
					entities[i].Update(elapsedTime);
			}
			
			for (int i = 0; i < Globals.buddies.Count; i++) 
			{
				Globals.buddies[i].UpdateTimers(elapsedTime);
			}
			
			base.Update(elapsedTime);
		}
		
		void UpdateCollision(int elapsedTime)
		{
			collisionTimer -= elapsedTime;
			if (collisionTimer > 0) return;
			collisionTimer = 100;
			
			//check bullets
			for (int i = entities.Count - 1; i >= 0; i--)
			{
				// Only entities whose exact type is Bullet are tested, each against the ship
				// alone, with a 32-unit hit radius.
				if (entities[i].GetType() == typeof(Bullet))
				{
					//did we hit
					if (Helpers.GetDistance2D(entities[i].GetPosition, Globals.ship.GetPosition) <= 32f)
					{
						//delete this bullet
						entities[i].markForDeletion = true;
						
						//deflect or take damage
						float angleDelta = Helpers.GetAngleDifference(Globals.ship.GetAngle, ((Bullet)entities[i]).GetAngle);
						// The ±1.57 and ±3.15 bounds put the angle difference in radians. A
						// difference between about a quarter turn and a half turn in either
						// direction deflects, and any smaller one costs 1 damage: 2.0 deflects,
						// while 0.5 damages. The bullet is deleted either way.
						if ((angleDelta >= 1.57f && angleDelta <= 3.15f) || (angleDelta >= -3.15f && angleDelta <= -1.57f))
						{
							AudioManager.PlaySound("deflect");
						}
						else
						{
							Globals.ship.TakeDamage(1);
						}
					}
				}
			}
		}
		
		public override void UpdateInput(int elapsedTime)
		{
			// Runs only when this screen is on top, so the camera, hover detection, particles and
			// Escape handling pause while another screen covers it.
			if (!Screenmanager.IsTopScreen(this)) return;
			
			camera.Update(elapsedTime);
			
			//update audiolistener
			Listener.Position = new Vector3f(Globals.ship.GetPosition.X, Globals.ship.GetPosition.Y, 1);
			
			//get hover planet
			int hoverIdx = -1;
			for (int i = 0; i < entities.Count; i++)
			{
				if (entities[i].GetType() == typeof(Planet) || entities[i].GetType() == typeof(GasStation))
				{
					int size = ((Dockable)entities[i]).GetSize;
					if (Helpers.GetDistanceFast((int)entities[i].GetPosition.X, (int)entities[i].GetPosition.Y, 
					                            (int)Globals.ship.GetPosition.X, (int)Globals.ship.GetPosition.Y,
					                            size) <= size)
					{
						// Later matches overwrite earlier ones, so when dockables overlap the last
						// one in the list wins.
						hoverIdx = i;
					}
				}
			}
			
			hoverPlanetIndex = hoverIdx;
			
			// lastHoverPlanetIdx starts at 0, so the first frame records a change; the beep plays
			// only when moving onto a dockable, not off one.
			if (lastHoverPlanetIdx != hoverPlanetIndex)
			{
				//audio
				if (hoverPlanetIndex != -1) AudioManager.PlaySound("clickbeep");
				lastHoverPlanetIdx = hoverPlanetIndex;
			}
			
			if (hoverPlanetIndex < 0)
			{
				buttons[0].active = false;
			}
			else
			{
				buttons[0].active = true;
			}

			for (int i = 0; i < buttons.Count; i++)
			{
				buttons[i].UpdateInput(elapsedTime);
			}
			
			ParticleManager.Update(elapsedTime);
			
			if (InputManager.PressKey(Keyboard.Key.Escape))
			{
				if (Screenmanager.GetScreenInStack("PauseScreen")) return;
				PauseScreen pauseScreen = new PauseScreen("EXPAT", "Press R to restart.\nPress Q to quit.");
				Screenmanager.AddScreen(pauseScreen);
			}
		}
		
		public override void Draw2D(int elapsedTime)
		{
			if (Screenmanager.GetScreenInStack("Planetscape")) return;
			
			for (int i = 0; i < entities.Count; i++)
			{
				entities[i].Draw2D(elapsedTime);
			}
			
			for (int i = 0; i < buttons.Count; i++)
			{
				buttons[i].Draw();
			}
		}
		
		public override void Draw3D(int elapsedTime)
		{
			//must wait due to thread crash;
			if (clearTrailTimer > 0)
			{
				// Trail clearing runs before the Planetscape check, so it continues even while a
				// planet screen is shown.
				clearTrailTimer -= elapsedTime;
				Globals.ship.ClearTrails();
			}
			
			if (Screenmanager.GetScreenInStack("Planetscape")) return;
			
			ParticleManager.Draw();
			
			for (int i = 0; i < starPositions.Length; i++)
			{
				DrawManager.batchManagerPoints.AddPoint(starPositions[i].X , starPositions[i].Y, starPositions[i].Z, new Color(160, 80, 00));
			}
			
			// The rotation order is tilt (Angle.X - 90, so 90 is flat), then Y, then heading,
			// followed by a translation by the camera position with shake added to X and Y only.
			Tao.OpenGl.Gl.glRotatef(camera.Angle.X - 90, 1, 0, 0);
			Tao.OpenGl.Gl.glRotatef(camera.Angle.Y, 0, 1, 0);
			Tao.OpenGl.Gl.glRotatef(camera.Angle.Z, 0, 0, 1);
			
			Tao.OpenGl.Gl.glTranslatef(camera.Position.X + camera.GetShakeVector.X, 
				camera.Position.Y + camera.GetShakeVector.Y, 
				camera.Position.Z);
			
			DrawManager.ExtractFrustum();

			for (int i = 0; i < entities.Count; i++)
			{
				entities[i].Draw3D(elapsedTime);
			}
			
			// Entities queue their quads during Draw3D and they are flushed once here. The mouse's
			// OpenGL position is read after the quads and before text, lines and points.
			DrawManager.batchManagerQuads.Draw();
			
			oglMousePos = DrawManager.GetOGLPos(InputManager.MousePosX, InputManager.MousePosY);
			
			DrawManager.batchManagerText.Draw();
			DrawManager.batchManagerLines.Draw();
			DrawManager.batchManagerPoints.Draw();
			DrawManager.batchManagerLinesStipple.Draw();
		}
	}
}
