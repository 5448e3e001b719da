/*
 * Moves an entity along a tile path by linear interpolation between waypoints. MoveToTile checks
 * the destination, asks PathFinder for a breadcrumb chain, stores it as pathPoints and primes the
 * first segment. Each Update then calls UpdatePathing, which lerps the position toward the current
 * target. When a segment completes, it steps pathIndex and primes the next one. The last waypoint
 * is replaced by a random point inside the destination tile, and intermediate waypoints get a
 * small random jitter.
 */
using System;
using System.Collections.Generic;
using SFML;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    public class BaseMoveable : BaseEntity
    {
        protected enum LocomotionState
        {
            idle,
            moving
        };

        protected float moveSpeed = 1.0f;
        protected LocomotionState locomotionState;

        /// <summary>
        /// Segment state: currentTransition runs from 0 to 1 across one segment from
        /// currentInitialPosition to currentTargetPosition, both X/Y pixel pairs, and
        /// distanceToNextPath holds that segment's length for timing.
        /// </summary>
        private float distanceToNextPath = 0.0f;
        private float currentTransition = 0.0f;
        private float[] currentInitialPosition;
        private float[] currentTargetPosition;
        private int pathIndex = 0;
        private List<Vector2i> pathPoints;
        private Vector2i finalPosition;

        public Vector2i Tile
        {
            get
            {
                return new Vector2i((int)(position.X / Globals.TILESIZE), (int)(position.Y / Globals.TILESIZE));
            }
        }

        public BaseMoveable()
            : base()
        {
            pathPoints = new List<Vector2i>();
            currentInitialPosition = new float[2];
            currentTargetPosition = new float[2];
        }

        /// <summary>
        /// Pathing runs before base.Update, so a bind master's position wins over the path
        /// position.
        /// </summary>
        public override void Update(int elapsedTime)
        {
            UpdatePathing(elapsedTime);
            base.Update(elapsedTime);
        }

        protected void UpdatePathing(int gameTime)
        {
            //Stationary
            if (locomotionState == LocomotionState.idle)
            {
                return;
            }

            //Figure out how far we are to the next point
            float speed = distanceToNextPath * gameTime;
            // Speed grows with segment length and frame time and shrinks with moveSpeed. It is
            // floored at 1, so a zero-length segment still gets a positive value.
            speed /= moveSpeed;
            speed = Math.Max(speed, 1.0f);

            //Calculate the transition
            currentTransition += Helpers.GetDelta(gameTime, speed);
            currentTransition = Helpers.Clamp(currentTransition, 0.0f, 1.0f);

            //Set the position
            position.X = (int)Helpers.Lerp(currentInitialPosition[0], currentTargetPosition[0], currentTransition);
            // Positions are truncated to whole pixels every frame.
            position.Y = (int)Helpers.Lerp(currentInitialPosition[1], currentTargetPosition[1], currentTransition);

            //Catch up to our destination
            if (currentTransition >= 1.0f)
            {
                //Reached the end of the path?
                if (pathIndex >= pathPoints.Count)
                {
                    ReachedEndOfPath();
                    return;
                }

                //Atop the next point
                pathIndex++;
                currentTransition = 0.0f;
                currentInitialPosition = new float[] { position.X, position.Y };
                // Trace with three path points: the targets are waypoint 0, then waypoint 1, then
                // finalPosition. The next completion raises pathIndex to 3 and leaves the target
                // on finalPosition for a zero-length segment. The completion after that hits the
                // end check and goes idle.
                if (pathIndex < pathPoints.Count)
                {
                    // The last path point is never targeted directly; finalPosition, the random
                    // spot inside the destination tile, stands in for it.
                    if (pathIndex >= pathPoints.Count - 1)
                    {
                        currentTargetPosition[0] = finalPosition.X;
                        currentTargetPosition[1] = finalPosition.Y;
                    }
                    else
                    {
                        currentTargetPosition = GetPositionOffset(pathPoints[pathIndex].X, pathPoints[pathIndex].Y);
                    }
                }

                //See how far we are from here to the next point (used for timing)
                distanceToNextPath = Helpers.GetDistanceFast((int)currentInitialPosition[0], (int)currentInitialPosition[1], (int)currentTargetPosition[0], (int)currentTargetPosition[1], 512);
            }
        }

        public bool MoveToTile(int destTileX, int destTileY)
        {
          // Destinations outside the PathFinder grid return false before any state changes.
          if (destTileX < 0 || destTileY < 0
              || destTileX > PathFinder.tiles.GetLength(0)-1||destTileY > PathFinder.tiles.GetLength(1)-1)
          {
              return false;
          } 

          // For an impassable destination, the entity is moved onto the passable tile closest to
          // its own position, and that tile becomes the destination. If no such tile exists, the
          // method returns false.
          if (PathFinder.tiles[destTileX, destTileY].Passable == false)
          {
              Vector2i fixTile;
              if (PathFinder.GetClosestUnblockedTileToPosition(position.X, position.Y, out fixTile) == false)
              {
                  return false;
              }
              SetPosition(fixTile);
              destTileX = fixTile.X;
              destTileY = fixTile.Y;
          }

            //Reset the path points
          pathPoints.Clear();
          // The end point is a random spot between 30% and 70% across each axis of the destination
          // tile.
          finalPosition = new Vector2i((int)((destTileX + Helpers.RandFloat(0.3f, 0.7f)) * Globals.TILESIZE), (int)((destTileY + Helpers.RandFloat(0.3f, 0.7f)) * Globals.TILESIZE));

          //Tee up the path
          pathIndex = 0;

          //If we're already here, we continue
          if (destTileX == Tile.X && destTileY == Tile.Y)
          {
              // Already on the destination tile: a single path point makes the walk one lerp
              // straight to finalPosition.
              pathPoints.Add(new Vector2i(destTileX, destTileY));
          }
          else
          {
              //Calculate a path
              BreadCrumb crumb = PathFinder.FindPath(Tile.X, Tile.Y, destTileX, destTileY, false);
              // When no path is found, pathPoints is already cleared and the method returns false
              // without touching locomotionState.
              if (crumb == null)
              {
                  string error = string.Format("Can't find path from {0},{1} ({2},{3}) to {4},{5} ({6},{7})", Tile.X, Tile.Y, position.X, position.Y, destTileX, destTileY, position.X, position.Y);
                  Helpers.WriteLog(error);
                  return false;
              }
              // Walks the chain starting from the crumb after the returned one, so the returned
              // crumb itself is not added.
              while (crumb.next != null)
              {
                  pathPoints.Add(new Vector2i(crumb.next.posX, crumb.next.posY));
                  crumb = crumb.next;
              }
          }

          //Tee up the positions
          currentInitialPosition = new float[]{position.X,position.Y};
          // With more than one point, the first target is the first waypoint; with one point, it
          // is finalPosition.
          if (pathPoints.Count > 1)
          {
              currentTargetPosition = GetPositionOffset(pathPoints[0].X, pathPoints[0].Y);
          }
          else
          {
              currentTargetPosition = new float[] { finalPosition.X, finalPosition.Y };
          }

          locomotionState = LocomotionState.moving;

          //Get the pathlength
          currentTransition = 0;
          distanceToNextPath = Helpers.GetDistanceFast((int)currentInitialPosition[0], (int)currentInitialPosition[1], (int)currentTargetPosition[0], (int)currentTargetPosition[1], 512);
          return true;
          } //moveToTile

        private void ReachedEndOfPath()
        {
            locomotionState = LocomotionState.idle;
        }

        /// <summary>
        /// Returns a point 16 pixels right of and below the tile corner, plus a random jitter of up
        /// to 3 on each axis. The third array element stays zero.
        /// </summary>
        private float[] GetPositionOffset(int tileX, int tileY)
        {
            float[] result = new float[3];
            result[0] = tileX * Globals.TILESIZE + 16;
            result[1] = tileY * Globals.TILESIZE + 16;
            int mod = 3;
            result[0] += Helpers.RandInt(-mod, mod);
            result[1] += Helpers.RandInt(-mod, mod);

            return result;
        }

        public override void Draw3D(int elapsedTime)
        {
            DrawManager.batchManagerQuads.AddQuadSquare(
                position.X,
                position.Y,
                1,
                32,
                32,
                Color.White, "person");
        }
    } //BaseMoveable
} //namespace
