using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    class PauseScreen : Popup
    {
        public PauseScreen(string title, string text) : base(title, text)
        {

        }

        public override void UpdateInput(int elapsedTime) {

            // If the player pressed Q, close the game.
            if (InputManager.PressKey(Keyboard.Key.Q)) {
                Screenmanager.App.Close();
            }

            // Whenever the player presses the R-button, restart the game.
            else if (InputManager.PressKey(Keyboard.Key.R)) {
                // Removing every screen before adding the title screen leaves the title screen as
                // the only screen, so no paused game remains underneath it.
                Screenmanager.KillAllScreens();
                Screenmanager.AddScreen(new TitleScreen());
            }
            else {
                // Only when neither Q nor R was pressed does the standard popup input run.
                base.UpdateInput(elapsedTime);
            }
        }
    }
}
