/*
 * A map tile with a grid position, name, passability, tint colour and Cardinal9 direction, all set
 * through setters after construction. Draw adds one quad for the tile to the shared quad batch.
 */
using SFML.Graphics;
using SFML.Audio;
using SFML.Window;

namespace bounty1
{
	public class Tile
	{
		private Vector2i position;
		/// <summary>
		/// Defaults to false, so a new tile draws as unpassable until SetPassable(true) is called.
		/// </summary>
		private bool passable;
		private string name;
		private Cardinal9 cardinalDir;

		private Color color = Color.White;

		public bool Passable { get { return passable; } }
		public Color GetColor { get { return color; } }
		public string GetName { get { return name; } }
		public Cardinal9 GetCardinalDir { get { return cardinalDir; } }

		public Tile(int x, int y)
		{
			position = new Vector2i(x, y);
		}

		public void SetName(string _name)
		{
			name = _name;
		}

		public void SetCardinal(Cardinal9 dir)
		{
			cardinalDir = dir;
		}

		public void SetColor(Color _color)
		{
			color = _color;
		}

		public void SetPassable(bool value)
		{
			passable = value;
		}

		public void Draw(int elapsedTime)
		{
			const int size = Globals.TILESIZE;

			string image = "tile_default";
			if (!passable)
				image = "tile_unpassable";

			// Corners go (x,y), (x,y+1), (x+1,y+1), (x+1,y) in tile units scaled by TILESIZE, at
			// depth 0 and tinted by color. Tile (2,3) covers x from 2·size to 3·size and y from
			// 3·size to 4·size.
			DrawManager.batchManagerQuads.AddQuad(image, position.X * size, position.Y * size, 0, position.X * size, (position.Y + 1) * size, 0, (position.X + 1) * size, (position.Y + 1) * size, 0, (position.X + 1) * size, position.Y * size, 0, color);
		}
	}
}
