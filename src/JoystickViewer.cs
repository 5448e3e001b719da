using System.Runtime.Serialization.Formatters.Binary;
using SFML.Graphics;
using SFML.Audio;
using SFML.Window;

namespace bounty1
{
	/// <summary>
	/// A basic screen for viewing joystick states
	/// </summary>
	public class JoystickViewer : Screen
    {
        /// <summary>
        /// These arrays are snapshots refreshed every input update purely for display.
        /// </summary>
        bool[] connected;
        Vector2f[] positions;
        bool[][] buttons;

        Text[] texts;
        Text[] textsStatus;
        Text[] textPosition;
        Text[] textButton;

        /// <summary>
        /// Shows 8 columns, one for each of InputManager's MAXJOYSTICKS joystick slots.
        /// </summary>
        int MAXJOY = 8;
        int MAXJOYBUTTONS = 16;
        /// <summary>
        /// Each joystick gets its own 150-pixel column; for example joystick 3 starts at x = 50 +
        /// 450 = 500.
        /// </summary>
        int COLUMNWIDTH = 150;

		/// <summary>
		/// Constructor
		/// </summary>
		public JoystickViewer()
		{
            connected = new bool[MAXJOY];
            positions = new Vector2f[MAXJOY];
            buttons = new bool[MAXJOY][];
            for (int i = 0;i < MAXJOY; ++i)
            {
                buttons[i] = new bool[MAXJOYBUTTONS];
            }

            texts = new Text[MAXJOY];
            for (int i = 0; i < MAXJOY; ++i)
            {
                texts[i] = new Text(string.Format("JOY {0}", i), TextManager.GetFont(Fonts.bold), (uint)19);
                texts[i].Position = new Vector2f(50 + COLUMNWIDTH * i, 50 );
            }

            textsStatus = new Text[MAXJOY];
            for (int i = 0; i < MAXJOY; ++i)
            {
                textsStatus[i] = new Text(string.Empty, TextManager.GetFont(Fonts.thin), (uint)19);
                textsStatus[i].Position = new Vector2f(50 + COLUMNWIDTH * i, 50 + 30);
            }

            textPosition = new Text[MAXJOY];
            for (int i = 0; i < MAXJOY; ++i)
            {
                textPosition[i] = new Text(string.Empty, TextManager.GetFont(Fonts.thin), (uint)19);
                textPosition[i].Position = new Vector2f(50 + COLUMNWIDTH * i, 50 + 60);
            }

            textButton = new Text[MAXJOY];
            for (int i = 0; i < MAXJOY; ++i)
            {
                textButton[i] = new Text(string.Empty, TextManager.GetFont(Fonts.thin), (uint)19);
                textButton[i].Position = new Vector2f(50 + COLUMNWIDTH * i, 50 + 120);
            }
		}
        
		/// <summary>
		/// Update the input AKA see which buttons the user is currently pressing
		/// </summary>
		public override void UpdateInput(int elapsedTime)
		{
            // Get anything we need
            for (int i = 0; i < MAXJOY; ++i)
            {
                connected[i] = InputManager.GetJoyConnectedByIndex(i);
                positions[i] = InputManager.GetJoyPositionByIndex(i);
                for (int j = 0; j < MAXJOYBUTTONS; ++j)
                {
                    // i + 1 skips the mouse in ControlType, and GetJoyButtonHeld folds every
                    // non-joystick1 value onto slot 1.
                    buttons[i][j] = InputManager.GetJoyButtonHeld((ControlType)(i + 1), j);
                }

                textsStatus[i].DisplayedString = connected[i] ? "CONNECTED" : "DISCONNECTED";
                textPosition[i].DisplayedString = string.Format("X: {0}\nY: {1}", positions[i].X, positions[i].Y);
                string buttonOut = string.Empty;
                for (int j = 0; j < MAXJOYBUTTONS; ++j)
                {
                    // One line per button, showing its number when held and a dash otherwise.
                    buttonOut += (buttons[i][j] ? j.ToString() : "-") + "\n";
                }
                textButton[i].DisplayedString = buttonOut;
            }

            // Uses the edge test, so holding Escape closes the screen once rather than every
            // frame.
            if (InputManager.PressKey(Keyboard.Key.Escape))
            {
                ExitScreen();
            }
        }

		/// <summary>
		/// Draws the current game screen
		/// </summary>
		public override void Draw2D(int elapsedTime)
		{
            // You can do anything you want in here. This will not mess you up.
            for (int i = 0; i < MAXJOY; ++i)
            {
                Screenmanager.App.Draw(texts[i]);
                Screenmanager.App.Draw(textsStatus[i]);
                Screenmanager.App.Draw(textButton[i]);
                Screenmanager.App.Draw(textPosition[i]);
            }

			base.Draw2D(elapsedTime); // Do not change this if you do not know what you're doing.
		}
	}
}
