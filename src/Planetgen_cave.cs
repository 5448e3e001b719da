namespace bounty1
{
	/// <summary>
	/// Cave map from a cellular automaton: random floor noise smoothed over 2 or 3 steps on a
	/// 128x128 grid.
	/// </summary>
	public class Planetgen_cave
	{
		private const int SIZE_X = 128;
		private const int SIZE_Y = 128;

		private const int DEATHLIMIT = 3;
		private const int BIRTHLIMIT = 4;

		private int INIT_CLEAR_PERCENTAGE;
		private int SIMULATIONSTEPS;

		public Planetgen_cave()
		{
			// Both are rolled per instance, so each generator gives a different floor density and
			// smoothing amount.
			INIT_CLEAR_PERCENTAGE = Helpers.RandInt(45, 55);
			SIMULATIONSTEPS = Helpers.RandInt(2, 4);
		}

		public Tile[,] Generate()
		{
			Tile[,] newMap = new Tile[SIZE_X, SIZE_Y];

			for (int ix = 0; ix < SIZE_X; ix++)
			{
				for (int iy = 0; iy < SIZE_Y; iy++)
				{
					newMap[ix, iy] = new Tile(ix, iy);
					// Next(0,100) gives 0..99 and the test is <=, so a percentage of 45 clears
					// about 46% of tiles.
					if (Helpers.random.Next(0, 100) <= INIT_CLEAR_PERCENTAGE)
					{
						newMap[ix, iy].SetPassable(true); //set as floor
					}
				}
			}

			for (int i = 0; i < SIMULATIONSTEPS; i++)
			{
				// Each step reads only the previous map and writes a new one, so cells updated
				// earlier in a pass do not affect later ones.
				newMap = DoSimulationStep(newMap);
			}

			return newMap;
		}

		public Tile[,] DoSimulationStep(Tile[,] oldMap)
		{
			Tile[,] newMap = new Tile[oldMap.GetLength(0), oldMap.GetLength(1)];

			for (int ix = 0; ix < SIZE_X; ix++)
			{
				for (int iy = 0; iy < SIZE_Y; iy++)
				{
					newMap[ix, iy] = new Tile(ix, iy);
					newMap[ix, iy].SetPassable(oldMap[ix, iy].Passable);
				}
			}

			for (int x = 0; x < oldMap.GetLength(0); x++)
			{
				for (int y = 0; y < oldMap.GetLength(1); y++)
				{
					int count = CountAliveNeighbours(oldMap, x, y);
					if (oldMap[x, y].Passable == true)
					{
						// A floor tile with fewer than 3 floor neighbours becomes wall; a wall
						// with more than 4 becomes floor.
						if (count < DEATHLIMIT)
						{
							newMap[x, y].SetPassable(false);
						}
						else
						{
							newMap[x, y].SetPassable(true);
						}
					}
					else
					{
						if (count > BIRTHLIMIT)
						{
							newMap[x, y].SetPassable(true);
						}
						else
						{
							newMap[x, y].SetPassable(false);
						}
					}
				}
			}

			return newMap;
		}

		public int CountAliveNeighbours(Tile[,] map, int x, int y)
		{
			int count = 0;

			for (int i = -1; i < 2; i++)
			{
				for (int j = -1; j < 2; j++)
				{
					int neighbour_x = x + i;
					int neighbour_y = y + j;

					//If we're looking at the middle point
					if (i == 0 && j == 0)
					{
						//Do nothing, we don't want to add ourselves in!
						continue;
					}
					//we're not at the middle point, count the passables in the array though!
					if (neighbour_x < 0 || neighbour_y < 0 ||
					    neighbour_x >= map.GetLength(0) || neighbour_y >= map.GetLength(1))
					{
						// Out-of-range neighbours count as passable here, which leans tiles on the
						// map edge toward staying or becoming floor.
						count++; //walls are the outside edge of the array.
					}
					else if (map[neighbour_x, neighbour_y].Passable)
					{
						count++;
					}
				}
			}

			return count;
		}
	}
}
