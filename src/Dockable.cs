/*
 * Base entity with an integer size that subclasses set through the protected field.
 */
using SFML.Audio;
using SFML.Window;
using SFML.Graphics;

namespace bounty1
{
    public class Dockable : BaseEntity
    {
        protected int size;

        public int GetSize
        {
            get { return size; }
        }

        public Dockable()
        {

        }

    }
}
