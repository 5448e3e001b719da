/*
 * Menu button whose SetName restyles the base label: petme font, size 20, black text.
 */
using System;
using SFML.Audio;
using SFML.Window;
using SFML.Graphics;

namespace bounty1
{
    class PhoneButton : MenuButton
    {
        public PhoneButton(int posX, int posY, int Width, int Height, EventHandler<EventArgs> clickEvent) : base(posX, posY, Width, Height, clickEvent)
        {
        }

        public override void SetName(string value)
        {
            // The base call comes first, so these settings override the label it sets up.
            base.SetName(value);

            nameText.Font = TextManager.GetFont(Fonts.petme);
            nameText.CharacterSize = 20;
            nameText.Color = Color.Black;
            SetColor(new Color(0, 0, 0, 0), new Color(0, 0, 0, 64));
        }
    }
}
