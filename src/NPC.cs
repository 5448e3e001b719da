/*
 * An NPC that waits a random time while idle, then walks toward a randomly chosen passable tile if
 * a path to it exists, and draws itself as a grey square when visible.
 */
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
	public class NPC : BaseMoveable
	{
		int idleTimer = 0;
		
		public NPC()
		{
			// The wide range for the first wait staggers when different NPCs first move.
			idleTimer = Helpers.RandInt(100, 11000);
		}
		
		public override void Update(int elapsedTime)
		{
			idleTimer -= elapsedTime;
			
			if (locomotionState == LocomotionState.idle && idleTimer <= 0)
			{
				idleTimer = Helpers.RandInt(1000, 4000);
				
				//move to random tile
				int idx = Helpers.RandInt(0, PathFinder.passableTiles.Length);
				Vector2i tile = new Vector2i(PathFinder.passableTiles[idx].X, PathFinder.passableTiles[idx].Y);
				// These early returns also skip base.Update for that frame.
				if (!PathFinder.IsValid(tile)) return;
				if (!PathFinder.tiles[tile.X, tile.Y].Passable) return;
				
				int pathCost = PathFinder.FindPathCost(GetTile.X, GetTile.Y, tile.X, tile.Y, false);
				if (pathCost > 0)
				{
					MoveToTile(tile.X, tile.Y);
				}
			}
			
			base.Update(elapsedTime);
		}
		
		public override void Draw3D(int elapsedTime)
		{
			if (!visible) return;
			
			DrawManager.batchManagerQuads.AddQuadSquare(position.X, position.Y, 1, 32, 32, new Color(160, 160, 160), "npc");
		}
	}
}
