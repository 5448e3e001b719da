/*
 * Generates a playable planet in its constructor. It picks a random tint from eight colours, a
 * cave tile grid, a random size and name, and a 3×3 region split of the grid, then builds
 * passable-tile lists per region and overall. It places NPCs and buildings at random and creates a
 * looping positional sound. The constructor also points the static PathFinder.tiles at this grid,
 * so building another planet replaces the grid the pathfinder sees. AddBountystation opens a block
 * in the middle and adds the station entity, and Draw3D queues the name, a circle and the station
 * sprite into the shared batches.
 */
using SFML.Audio;
using SFML.Window;
using SFML.Graphics;
using System.Collections.Generic;
using System;

namespace bounty1
{
    public class Planet : Dockable
    {
        private const float COLOR_MODIFIER = 0.2f;
        private const int MAXSIZE = 384;
        private const int MINSIZE = 128;
        /// <summary>
        /// Number of NPC spawn attempts; an attempt whose tile fails the checks spawns nothing.
        /// </summary>
        private const int NPC_AMOUNT = 256;
        /// <summary>
        /// Number of building attempts; buildings with a duplicate name are discarded, so fewer may
        /// be placed.
        /// </summary>
        private const int BUILDING_AMOUNT = 24;
        
        private Tile[,] tiles;        
        private List<BaseEntity> entities;
        
        private Vector2i[] passableTiles;
        /// <summary>
        /// Indexed by the Cardinal9 value cast to int; each entry lists passable tiles whose name
        /// begins with that region's word.
        /// </summary>
        private Vector2i[][] regions;
        private Color color;
        private bool hasBountystation;
        
        private Sound audioLoop;

        public Tile[,] GetTiles
        {
            get { return tiles; }
        }

        public List<BaseEntity> GetEntities
        {
            get { return entities; }
        }

        public Vector2i[] GetPassableTiles
        {
            get { return passableTiles; }
        }

        public Vector2i[] GetTilesRegion(Cardinal9 region)
        {
            return regions[(int)region];
        }

        public Color GetColor
        {
            get { return color; }
        }

        /// <summary>
        /// Order matters. The name must exist before tiles are named, tile names must exist before
        /// regions are gathered, and PathFinder.tiles must be set before PathFinder.IsValid is used
        /// for spawning.
        /// </summary>
        public Planet()
        {
            Color[] colors = new Color[]
            {
                Color.Cyan,
                Color.Green,
                new Color(255, 160, 255),
                Color.Yellow,
                Color.White,
                new Color(255, 128, 128),
                new Color(64, 160, 255),
                new Color(255, 160, 0)
            };

            int index = Helpers.RandInt(0, colors.Length);
            color = colors[index];

            Planetgen_cave tmpGen = new Planetgen_cave();
            tiles = tmpGen.Generate();
            entities = new List<BaseEntity>();

            for (int x = 0; x < tiles.GetLength(0); x++)
            {
                for (int y = 0; y < tiles.GetLength(1); y++)
                {
                    // Every tile starts with the planet colour, and some regions are darkened
                    // below.
                    tiles[x, y].SetColor(color);
                }
            }
            
            size = Helpers.RandInt(MINSIZE, MAXSIZE);
            name = Globals.nameGenerator.GeneratePlanetName().ToUpper();

            PathFinder.tiles = tiles;
            // Thirds are taken from the grid width and used for both axes; e.g. width 90 gives
            // centralMin 30 and centralMax 60.
            int centralMin = tiles.GetLength(0) / 3;
            int centralMax = centralMin * 2;
            for (int w = 0; w < tiles.GetLength(0); w++)
            {
                for (int h = 0; h < tiles.GetLength(1); h++)
                {
                    // Branches are tested in order, so boundary cells go to the first match: with
                    // 30 and 60, cell (30, 30) is central rather than south or west, and (45, 60)
                    // is central rather than north. Only the four corners and the centre are
                    // blended toward black by COLOR_MODIFIER; the edge regions keep the plain
                    // colour.
                    if (w < centralMin && h < centralMin)
                    {
                        tiles[w, h].SetColor(Helpers.Lerp(tiles[w, h].GetColor, Color.Black, COLOR_MODIFIER));
                        tiles[w, h].SetName(string.Format("SOUTHWEST {0}", name));
                        tiles[w, h].SetCardinal(Cardinal9.southwest);
                    }
                    else if (w < centralMin && h > centralMax)
                    {
                        tiles[w, h].SetColor(Helpers.Lerp(tiles[w, h].GetColor, Color.Black, COLOR_MODIFIER));
                        tiles[w, h].SetName(string.Format("NORTHWEST {0}", name));
                        tiles[w, h].SetCardinal(Cardinal9.northwest);
                    }
                    else if (w > centralMax && h < centralMin)
                    {
                        tiles[w, h].SetColor(Helpers.Lerp(tiles[w, h].GetColor, Color.Black, COLOR_MODIFIER));
                        tiles[w, h].SetName(string.Format("SOUTHEAST {0}", name));
                        tiles[w, h].SetCardinal(Cardinal9.southeast);
                    }
                    else if (w > centralMax && h > centralMax)
                    {
                        tiles[w, h].SetColor(Helpers.Lerp(tiles[w, h].GetColor, Color.Black, COLOR_MODIFIER));
                        tiles[w, h].SetName(string.Format("NORTHEAST {0}", name));
                        tiles[w, h].SetCardinal(Cardinal9.northeast);
                    }
                    else if (w >= centralMin && w <= centralMax && h >= centralMin && h <= centralMax)
                    {
                        tiles[w, h].SetColor(Helpers.Lerp(tiles[w, h].GetColor, Color.Black, COLOR_MODIFIER));
                        tiles[w, h].SetName(string.Format("CENTRAL {0}", name));
                        tiles[w, h].SetCardinal(Cardinal9.central);
                    }
                    else if (w >= centralMin && w <= centralMax && h >= centralMax)
                    {
                        tiles[w, h].SetName(string.Format("NORTH {0}", name));
                        tiles[w, h].SetCardinal(Cardinal9.north);
                    }
                    else if (w >= centralMin && w <= centralMax && h <= centralMin)
                    {
                        tiles[w, h].SetName(string.Format("SOUTH {0}", name));
                        tiles[w, h].SetCardinal(Cardinal9.south);
                    }
                    else if (w <= centralMin && h >= centralMin && h <= centralMax)
                    {
                        tiles[w, h].SetName(string.Format("WEST {0}", name));
                        tiles[w, h].SetCardinal(Cardinal9.west);
                    }
                    else if (w >= centralMax && h >= centralMin && h <= centralMax)
                    {
                        tiles[w, h].SetName(string.Format("EAST {0}", name));
                        tiles[w, h].SetCardinal(Cardinal9.east);
                    }

                }
            }

            regions = new Vector2i[9][];

            // Matching is a case-insensitive prefix test, so "north" also picks up NORTHEAST and
            // NORTHWEST tiles and "south" picks up the southern corners. "east" and "west" match
            // only their own edge regions.
            regions[(int)Cardinal9.central] = GetTilesWithName("central");
            regions[(int)Cardinal9.east] = GetTilesWithName("east");
            regions[(int)Cardinal9.north] = GetTilesWithName("north");
            regions[(int)Cardinal9.northeast] = GetTilesWithName("northeast");
            regions[(int)Cardinal9.northwest] = GetTilesWithName("northwest");
            regions[(int)Cardinal9.south] = GetTilesWithName("south");
            regions[(int)Cardinal9.southeast] = GetTilesWithName("southeast");
            regions[(int)Cardinal9.southwest] = GetTilesWithName("southwest");
            regions[(int)Cardinal9.west] = GetTilesWithName("west");
            
            List<Vector2i> passables = new List<Vector2i>();
            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                for (int j = 0; j < tiles.GetLength(1); j++)
                {
                    if (tiles[i, j].Passable)
                    {
                        passables.Add(new Vector2i(i, j));
                    }
                }
            }            

            passableTiles = passables.ToArray();

            for (int i = 0; i < NPC_AMOUNT; i++)
            {
                // Tiles may repeat, so several NPCs can share a tile.
                Vector2i tmpTile = passableTiles[Helpers.RandInt(0, passableTiles.Length)];
                // Repeats the passable check and adds PathFinder.IsValid against the grid set
                // above.
                if (PathFinder.IsValid(tmpTile) && tiles[tmpTile.X, tmpTile.Y].Passable)
                {
                    NPC tmpNPC = new NPC();
                    tmpNPC.SetPosition(tmpTile);
                    entities.Add(tmpNPC);
                }
            }
           
            for (int i = 0; i < BUILDING_AMOUNT; i++)
            {
                Vector2i tmpTile = passableTiles[Helpers.RandInt(0, passableTiles.Length)];
                if (PathFinder.IsValid(tmpTile) && tiles[tmpTile.X, tmpTile.Y].Passable)
                {
                    // The new building's name is compared only with entities whose exact type is
                    // Building, and a clash discards it without retrying.
                    Building tmpBuilding = new Building();
                    bool isUniqueName = true;
                    for (int j = 0; j < entities.Count; j++)
                    {
                        if (entities[j].GetType() == typeof(Building) && entities[j].GetName == tmpBuilding.GetName)
                        {
                            isUniqueName = false;
                            
                            break;
                        }                        
                    }
                    if (isUniqueName) 
                    {
                        tmpBuilding.SetOwner(this);
                        tmpBuilding.SetPosition(tmpTile);
                        entities.Add(tmpBuilding);
                    }
                }
            }

            string[] soundArray = { "mariachielmojado", "zhao_ming_pipa" };
            // GetSound returns null when audio assets were not loaded or the cue cannot be
            // resolved, and audioLoop is then left null.
            audioLoop = AudioManager.GetSound(soundArray[Helpers.RandInt(0, soundArray.Length)]);
            if (audioLoop != null)
            {
                audioLoop.Loop = true;
                // Unlike pooled sounds, this one is placed in the world at the planet's position
                // with z = 1, so it fades with distance beyond MinDistance 128 at attenuation 4.
                // Its volume is the options volume without the system modifier.
                audioLoop.RelativeToListener = false;
                audioLoop.Volume = Globals.optionsData.soundVolume;
                audioLoop.Attenuation = 4f;
                audioLoop.MinDistance = 128f;
                audioLoop.Position = new Vector3f(position.X, position.Y, 1f);
            }
        }

        public void StartAudio()
        {
            if (audioLoop == null)
            {
                return;
            }

            // Playing a paused loop resumes it; a loop already playing is left alone so repeated
            // calls do not restart it.
            if (audioLoop.Status == SoundStatus.Stopped || audioLoop.Status == SoundStatus.Paused)
            {
                audioLoop.Play();
            }
        }

        public void StopAudio()
        {
            if (audioLoop == null)
            {
                return;
            }

            if (audioLoop.Status == SoundStatus.Playing)
            {
                audioLoop.Stop();
            }
        }

        /// <summary>
        /// Keeps the audio source at the planet's new position after the base class updates it.
        /// </summary>
        public override void SetPositionAbsolute(Vector2f pos)
        {
            base.SetPositionAbsolute(pos);
            if (audioLoop != null)
            {
                audioLoop.Position = new Vector3f(position.X, position.Y, 1f);
            }
        }

        public void AddEntity(BaseEntity ent)
        {
            entities.Add(ent);
        }

        /// <summary>
        /// Collects passable tiles whose name starts with the given text, ignoring case under the
        /// invariant culture; tiles with no name are skipped.
        /// </summary>
        private Vector2i[] GetTilesWithName(string name)
        {
            List<Vector2i> tmpList = new List<Vector2i>();
            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                for (int j = 0; j < tiles.GetLength(1); j++)
                {
                    if (tiles[i, j].Passable)
                    {
                        if (!string.IsNullOrEmpty(tiles[i, j].GetName) && tiles[i,j].GetName.StartsWith(name, true, System.Globalization.CultureInfo.InvariantCulture))
                        {
                            tmpList.Add(new Vector2i(i, j));
                        }                        
                    }

                }   
            }

            return tmpList.ToArray();
        }

        /// <summary>
        /// Makes passable the 8×8 block from middle − 4 to middle + 3 on both axes; e.g. a 64-wide
        /// grid opens columns 28 to 35. It then places the station at middle − 3 and flags the
        /// planet so Draw3D adds the station sprite.
        /// </summary>
        public void AddBountystation()
        {
            Vector2i middle = new Vector2i(tiles.GetLength(0) / 2, tiles.GetLength(1) / 2);
            for (int w = -4; w < 4; w++)
            {
                for (int h = -4; h < 4; h++)
                {
                    tiles[middle.X + w, middle.Y + h].SetPassable(true);
                }
            }
            BountyStation tmpStation = new BountyStation();
            tmpStation.SetPosition(new Vector2i(tiles.GetLength(0) / 2 - 3, tiles.GetLength(1) / 2 - 3));
            entities.Add(tmpStation);
            hasBountystation = true;
        }

        /// <summary>
        /// Draws object onto screen.
        /// </summary>
        /// <param name="elapsedTime">milliseconds</param>
        public override void Draw3D(int elapsedTime)
        {            
            // Name label at scale 3.5, centred and shifted along y from the planet's centre by
            // size plus 64.
            DrawManager.batchManagerText.AddString(name, Color.White, 3.5f, position.X, position.Y - (size + 64), 0, TextAlign.centerCenter);            
            DrawManager.DrawCircleBatch(position.X, position.Y, 0, size, 10, color);

            if (hasBountystation)
            {
                DrawManager.batchManagerQuads.AddQuadSquare(position.X, position.Y, 0, 128, 128, Color.White, "bountystation");
            }

            base.Draw3D(elapsedTime);
        }
    }
}
