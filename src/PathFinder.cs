/*
 * Grid path search over the shared static tiles array. Public calls wrap coordinates into Vector2i
 * and go through the private FindPath, which rejects off-grid targets and same-tile requests and
 * then searches from the target back to the start. Because of that swap, the returned BreadCrumb
 * is the start tile, and following next leads step by step to the target. A cost of 0 means the
 * target is off the grid, equals the start or cannot be reached, and callers here treat any cost
 * of 0 or less as no path.
 */
using SFML.Window;

namespace bounty1
{
    public static class PathFinder
    {
        public static Tile[,] tiles;
        public static Vector2i[] passableTiles;

        /// <summary>
        /// Checks only that tiles exists and the tile lies inside the grid; callers test
        /// passability separately.
        /// </summary>
        public static bool IsValid(Vector2i targetTile)
        {
            if (tiles == null)
            {
                return false;
            }

            //bounds
            if (targetTile.X < 0 || targetTile.X > tiles.GetLength(0) - 1)
            {
                return false;
            }

            if (targetTile.Y < 0 || targetTile.Y > tiles.GetLength(1) - 1)
            {
                return false;
            }



            return true;
        }
     

        /// <summary>
        /// Returns the start tile's crumb, or null when the target is off the grid, equals the
        /// start or cannot be reached.
        /// </summary>
        public static BreadCrumb FindPath(int startX, int startY, int endX, int endY, bool useDiagonals)
        {
            Vector2i start = new Vector2i(startX, startY);
            Vector2i end = new Vector2i(endX, endY);

            int outCost;
            return FindPath(start, end, useDiagonals, tiles, out outCost);
        }

        /// <summary>
        /// Runs the full search only to read its cost; the path itself is discarded.
        /// </summary>
        public static int FindPathCost(int startX, int startY, int endX, int endY, bool useDiagonals)
        {
            Vector2i start = new Vector2i(startX, startY);
            Vector2i end = new Vector2i(endX, endY);

            int outCost;
            FindPath(start, end, useDiagonals, tiles, out outCost);

            return outCost;
        }
        /// <summary>
        /// Converts a world position to tile indexes by integer division by TILESIZE and returns
        /// that tile if it is passable. Otherwise it tries square windows of 5, 20, 100 and 1000
        /// tiles around it and stops at the first window holding any passable tile. The first
        /// lookup indexes tiles directly, so the position must lie inside the grid.
        /// </summary>
        public static bool GetClosestUnblockedTileToPosition(float posX, float posY, out Vector2i output)
        {
            output = new Vector2i();

            int tileX = (int)(posX / Globals.TILESIZE);
            int tileY = (int)(posY / Globals.TILESIZE);

            //already unblocked
            if (tiles[tileX, tileY].Passable)
            {
                output = new Vector2i(tileX, tileY);
                return true;
            }

            int[] checkDistances = new[] { 5, 20, 100, 1000 };
            for (int i = 0; i < checkDistances.Length; i++)
            {
                if (GetClosestPoint(tileX, tileY, checkDistances[i], out output))
                {
                    return true;
                }
            }

            return false;
        }

        //////////////////////////////////////////////////////////////
        // Private
        //////////////////////////////////////////////////////////////
        static BreadCrumb FindPath(Vector2i start, Vector2i end, bool useDiagonals, Tile[,] tiles, out int cost)
        {
            // cost stays 0 on every early return below.
            cost = 0;


            //bounds
            if (end.X < 0 || end.X > tiles.GetLength(0) - 1)
            {
                return null;
            }

            if (end.Y < 0 || end.Y > tiles.GetLength(1) - 1)
            {
                return null;
            }

            int worldWidth = tiles.GetLength(0);
            int worldHeight = tiles.GetLength(1);

            //already there
            if (start.X == end.X && start.Y == end.Y)
            {
                // Same result as an unreachable target: null with cost 0.
                return null;
            }

            //swap start and end, so we can get list from end to start
            return FindPathReversed(worldWidth, worldHeight, end, start, useDiagonals, tiles, out cost);
        }
        /// <summary>
        /// Eight neighbour offsets in row order from top-left to bottom-right, skipping the centre;
        /// any other index gives (0, 0).
        /// </summary>
        static Vector2i GetSurroundingDiagonal(int index)
        {
            switch (index)
            {
                case 0:
                    return new Vector2i(-1, -1);
                case 1:
                    return new Vector2i(0, -1);
                case 2:
                    return new Vector2i(1, -1);
                case 3:
                    return new Vector2i(-1, 0);
                case 4:
                    return new Vector2i(1, 0);
                case 5:
                    return new Vector2i(-1, 1);
                case 6:
                    return new Vector2i(0, 1);
                case 7:
                    return new Vector2i(1, 1);
            }
            return new Vector2i(0, 0);
        }
        /// <summary>
        /// Four orthogonal offsets (0,-1), (-1,0), (1,0), (0,1); any other index gives (0, 0).
        /// </summary>
        static Vector2i GetSurroundingCross(int index)
        {
            switch (index)
            {
                case 0:
                    return new Vector2i(0, -1);
                case 1:
                    return new Vector2i(-1, 0);
                case 2:
                    return new Vector2i(1, 0);
                case 3:
                    return new Vector2i(0, 1);
            }
            return new Vector2i(0, 0);
        }
        /// <summary>
        /// Scans offsets from -checkDist up to checkDist - 1 on both axes, so checkDist 5 covers a
        /// 10 by 10 window. Off-grid tiles are skipped, and the passable tile with the smallest
        /// squared distance wins, with the first one found kept on ties. Returns false if the
        /// window has no passable tile.
        /// </summary>
        static bool GetClosestPoint(int tileX, int tileY, int checkDist, out Vector2i output)
        {
            int worldWidth = tiles.GetLength(0);
            int worldHeight = tiles.GetLength(1);

            float bestDist = float.MaxValue;
            output = new Vector2i();
            bool result = false;
            for (int ix = -checkDist; ix < checkDist; ix++)
            {
                for (int iy = -checkDist; iy < checkDist; iy++)
                {
                    int xx = tileX + ix;
                    int yy = tileY + iy;

                    //bounds
                    if (xx >= 0 && yy >= 0)
                    {
                        if (xx <= worldWidth - 1 && yy <= worldHeight - 1)
                        {
                            if (tiles[xx, yy].Passable)
                            {
                                float dist = Helpers.GetDistanceSquared(tileX, tileY, xx, yy);
                                if (dist < bestDist)
                                {
                                    bestDist = dist;
                                    output.X = xx;
                                    output.Y = yy;
                                    result = true;
                                }
                            }
                        }
                    }

                }
            }

            return result;
        }
        /// <summary>
        /// Best-first search seeded with the start crumb. A fresh crumb grid per call holds at most
        /// one crumb per tile, created the first time that tile is seen. A crumb is closed when
        /// taken from the heap and never revisited. The search returns as soon as the target first
        /// appears as a neighbour, not when it is extracted.
        /// </summary>
        static BreadCrumb FindPathReversed(int worldWidth, int worldHeight, Vector2i start, Vector2i end, bool useDiagonals, Tile[,] tiles, out int pathCost)
        {
            MinHeap<BreadCrumb> pq = new MinHeap<BreadCrumb>(256);
            BreadCrumb[,] breadCrumbs = new BreadCrumb[worldWidth, worldHeight];
            pathCost = 0;

            //////////////////////////////////////////////////////////
            BreadCrumb current = new BreadCrumb(start.X, start.Y);
            current.cost = 0;
            BreadCrumb endTile = new BreadCrumb(end.X, end.Y);
            breadCrumbs[current.posX, current.posY] = current;
            pq.Add(current);

            while (pq.Count > 0)
            {
                current = pq.ExtractFirst();
                current.onClosedList = true;

                //check the four neighbors in a cross
                for (int i = 0; i < 4; i++)
                {
                    int x = current.posX + GetSurroundingCross(i).X;
                    int y = current.posY + GetSurroundingCross(i).Y;

                    if (x < 0 || y < 0 || x > worldWidth - 1 || y > worldHeight - 1)
                    {
                        continue;
                    }

                    // Impassable tiles never become crumbs, so every returned path runs through
                    // passable tiles apart from its endpoints' own checks.
                    if (!tiles[x, y].Passable)
                    {
                        continue;
                    }

                    BreadCrumb neighbor;
                    if (breadCrumbs[x, y] == null)
                    {
                        breadCrumbs[x, y] = neighbor = new BreadCrumb(x, y);
                    }
                    else
                    {
                        neighbor = breadCrumbs[x, y];
                    }

                    //if on closed list, it was already resolved optimally
                    if (neighbor.onClosedList)
                    {
                        continue;
                    }

                    // Neighbours come only from the four cross offsets, so exactly one axis
                    // changes and each step adds 100.
                    int moveCost_HorVert = 100;
                    int moveCost = 0;
                    if (current.posX != neighbor.posX)
                    {
                        moveCost += moveCost_HorVert;
                    }
                    if (current.posY != neighbor.posY)
                    {
                        moveCost += moveCost_HorVert;
                    }

                    // The new cost is the parent's stored cost plus the step cost plus
                    // Helpers.GetDistanceSquared to the target. Example: from a crumb of cost 0, a
                    // neighbour whose distance term is 9 gets 109.
                    int newCost = current.cost + moveCost + Helpers.GetDistanceSquared(neighbor.posX, neighbor.posY, end.X, end.Y);
                    // A crumb is re-parented only when this route gives it a lower cost.
                    if (newCost < neighbor.cost)
                    {
                        neighbor.cost = newCost;
                        neighbor.next = current;
                    }

                    if (!neighbor.onOpenList)
                    {
                        //if it's the destination
                        if (neighbor.posX == endTile.posX && neighbor.posY == endTile.posY)
                        {
                            // The target is never pushed onto the heap; pathCost takes this step's
                            // newCost.
                            neighbor.next = current;
                            pathCost = newCost;
                            return neighbor;
                        }

                        neighbor.onOpenList = true;
                        pq.Add(neighbor);
                    }
                }
            }

            // Every reachable tile was closed without meeting the target; pathCost stays 0.
            return null; //no path
        }
    }
}
