/*
 * Holds the shared state of every game object: a pixel position, a name, visibility and hover
 * flags, a deletion mark, and an optional bind master whose position it copies on each Update.
 * Subclasses override Update, OnClick, Draw2D and Draw3D, and the base draw and click methods do
 * nothing.
 */
using SFML;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    public class BaseEntity
    {
        protected Vector2f position;
        public string GetName { get { return name; } }
        protected string name;
        public bool markForDeletion;

        protected BaseEntity bindMaster;
        public BaseEntity BindMaster { get { return bindMaster; } }

        protected bool visible;
        public bool Visible { get { return visible; } }
        protected bool hoverable;
        public Vector2f GetPosition { get { return position; } }
        /// <summary>
        /// Truncating division maps a pixel position to its tile, so positions between -TILESIZE
        /// and 0 also land on tile 0.
        /// </summary>
        public Vector2i GetTile { get { return new Vector2i((int)(position.X / Globals.TILESIZE), (int)(position.Y / Globals.TILESIZE)); } }
        public bool Hoverable { get { return hoverable; } }

        public BaseEntity()
        {
            hoverable = true;
            visible = true;
        }

        /// <summary>
        /// Places the entity at the centre of a tile, truncated to whole pixels; with a tile size
        /// of 32, tile (2,3) gives (80,112).
        /// </summary>
        public void SetPosition(Vector2i tilePosition)
        {
            position.X = (int)((tilePosition.X + 0.5f) * Globals.TILESIZE);
            position.Y = (int)((tilePosition.Y + 0.5f) * Globals.TILESIZE);
        }

        public virtual void SetPositionAbsolute(Vector2f pos)
        {
            position.X = pos.X;
            position.Y = pos.Y;
        }

        public void SetVisible(bool value)
        {
            visible = value;
        }

        public void Bind(BaseEntity entity)
        {
            bindMaster = entity;
        }

        /// <summary>
        /// A bound entity snaps to its master's position on every update, which overrides any
        /// movement made earlier in the same update.
        /// </summary>
        public virtual void Update(int elapsedTime)
        {
            if (bindMaster != null)
            {
                position.X = bindMaster.GetPosition.X;
                position.Y = bindMaster.GetPosition.Y;
            }
        }

        public virtual void OnClick()
        {

        }

        public virtual void Draw2D(int elapsedTime)
        {
        }

        public virtual void Draw3D(int elapsedTime)
        {
        }

    }//BaseEntity
}//namespace
