using System;
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
	/// <summary>
	/// This static class handles all input, including keyboards, mice, and joysticks.
	/// It is be initialized by the ScreenManager class
	/// </summary>
	public static class InputManager
	{
		// Constants ============================================================================= //

		/// <summary>
		/// How much time before a mouseup releases a mousedown?
		/// If the time you held the mouse down is less than this value, it's a click
		/// </summary>
		const float MOUSECLICKTOLERANCE = 0.3f;

		/// <summary>
		/// How many keys can the game store and keep track of?
		/// No keyboard has 320 keys, so it's fine.
		/// </summary>
		const int MAXKEYBOARDKEYS = 320;

		/// <summary>
		/// How many mice can the game store and keep track of?
		/// Unfortunately, the system simply returns the same mouse with this experience
		/// </summary>
		const int MAXMICE = 1;

		/// <summary>
		/// How many joystick buttons can there be?
		/// </summary>
		const int MAXJOYSTICKBUTTONS = 16;
		/// <summary>
		/// How far from the center the joystick's axis is treated as 'dead'
		/// </summary>
		const int JOYSTICKDEADZONE = 15;
		/// <summary>
		/// How many joysticks can there be?
		/// </summary>
		static int MAXJOYSTICKS = System.Enum.GetValues(typeof(ControlType)).Length - 1;

		/// <summary>
		/// How many controls can there be?
		/// </summary>
		public static int MAXCONTROLLERS = System.Enum.GetValues(typeof(ControlType)).Length;

		/// <summary>
		/// The 3 main mouse buttons (4...8 are there but unlikely to be pressed)
		/// </summary>
		enum mouseButtons
		{
			/// <summary>
			/// Values match the SFML mouse button order, since Update casts each index straight to
			/// Mouse.Button.
			/// </summary>
			LEFT = 0,
			RIGHT = 1,
			MIDDLE = 2,
			BUTTON4 = 3,
			BUTTON5 = 4,
			BUTTON6 = 5,
			BUTTON7 = 6,
			BUTTON8 = 7
		};

		// Variables ============================================================================= //

		/*
		 * Of all the corresponding variables:
		 * Index 0 is always the [M]ouse.
		 * Indices after that correspond to joysticks in ascending order.
		 * Thus, index 1 is the [1]st Joystick.
		 * And index [MAXCONTROLLERS]-1 is the [3]rd Joystick.
		 * Also important: [Joysticks] are "connected" to system ControlTypes, but are sometimes differentiated based on their actual content.
		 */

		/// <summary>
		/// The state of each joystick button last frame
		/// </summary>
		static bool[][] lastJoyButtonState;
		/// <summary>
		/// The state of each joystick button this frame
		/// </summary>
		static bool[][] joyButtonState;
		/// <summary>
		/// The x position of each joystick last frame
		/// </summary>
		static float[] lastJoyAxisStateX;
		/// <summary>
		/// The y position of each joystick last frame
		/// </summary>
		static float[] lastJoyAxisStateY;
		/// <summary>
		/// The x position of each joystick this frame
		/// </summary>
		static float[] joyAxisStateX;
		/// <summary>
		/// The y position of each joystick this frame
		/// </summary>
		static float[] joyAxisStateY;

		/// <summary>
		/// The input this frame of a user
		/// </summary>
		static string textInput;

		/// <summary>
		/// The state of each keyboard key last frame
		/// </summary>
		static bool[] lastKeyboardState;
		/// <summary>
		/// The state of each keyboard key this frame
		/// </summary>
		static bool[] keyboardState;

		/// <summary>
		/// How much time has one been clicking on the mouse for?
		/// This is used in calculating for left-mouse clicks
		/// </summary>
		static float mouseLeftClickTimer = 0.0f;
		/// <summary>
		/// The direction the wheel was just scrolled
		/// </summary>
		static int mouseWheelDelta = 0;
		/// <summary>
		/// The state of each mouse button last frame
		/// </summary>
		static bool[] lastMouseButtonState;
		/// <summary>
		/// The state of each mouse button this frame
		/// </summary>
		static bool[] mouseButtonState;

		/// <summary>
		/// The mouse's x position last frame
		/// </summary>
		static int[] lastMousePosX;
		/// <summary>
		/// The mouse's y position last frame
		/// </summary>
		static int[] lastMousePosY;
		/// <summary>
		/// The mouse's x position this frame
		/// </summary>
		static int[] mousePosX;
		/// <summary>
		/// The mouse's y position this frame
		/// </summary>
		static int[] mousePosY;
		/// <summary>
		/// How far the mouse moved this frame
		/// </summary>
		static Vector2i[] mouseDelta;

		/// <summary>
		/// Each row is a set of keys treated as one key by PressKey and HoldKey; a key appears in
		/// at most one row, since GetEquivalentKeys returns the first row it finds.
		/// </summary>
		static Keyboard.Key[][] equivalents;

		// Properties ============================================================================= //

		public static int MaxJoyButtons
		{
			get { return MAXJOYSTICKBUTTONS; }
		}
		/// <summary>
		/// The character(s) this user has typed this frame
		/// </summary>
		public static string TextInput
		{
			get { return textInput; }
		}
		/// <summary>
		/// The x position of the user's mouse this frame
		/// </summary>
		public static int MousePosX
		{
			get { return mousePosX[0]; }
		}
		/// <summary>
		/// The y position of the user's mouse this frame
		/// </summary>
		public static int MousePosY
		{
			get { return mousePosY[0]; }
		}
		/// <summary>
		/// How far the user moved the mouse this frame
		/// </summary>
		public static Vector2i MouseDelta
		{
			get { return mouseDelta[0]; }
		}
		/// <summary>
		///  Has the user moved the mouse this frame
		/// </summary>
		public static bool MouseHasMoved
		{
			get { return lastMousePosX[0] != mousePosX[0] || lastMousePosY[0] != mousePosY[0]; }
		}
		/// <summary>
		/// Is the user holding down the left mouse button this frame?
		/// </summary>
		public static bool MouseLeftHeld
		{
			get { return mouseButtonState[0]; }
		}
		/// <summary>
		/// Has the user just clicked the left mouse button this frame?
		/// </summary>
		public static bool MouseLeftClick
		{
			get { return MouseButtonPressed(0); }
		}
		/// <summary>
		/// Has the user just released the left mouse button this frame?
		/// </summary>
		public static bool MouseLeftJustReleased
		{
			get { return (!mouseButtonState[0] && lastMouseButtonState[0]); } 
		}
		/// <summary>
		/// Is the user holding down the right mouse button this frame?
		/// </summary>
		public static bool MouseRightHeld
		{
			get { return mouseButtonState[1]; }
		}
		/// <summary>
		/// Has the user just released the right mouse button this frame?
		/// </summary>
		public static bool MouseRightJustReleased
		{
			get { return (!mouseButtonState[1] && lastMouseButtonState[1]); }
		}
		/// <summary>
		/// Has the user just clicked the right mouse button this frame?
		/// </summary>
		public static bool MouseRightClick
		{
			get { return MouseButtonPressed(1); }
		}
		/// <summary>
		/// Is the user holding down the middle mouse button this frame?
		/// </summary>
		public static bool MouseMiddleHeld
		{
			get { return mouseButtonState[2]; }
		}
		/// <summary>
		/// Has the user just clicked the middle mouse button this frame?
		/// </summary>
		public static bool MouseMiddleClick
		{
			get { return MouseButtonPressed(2); }
		}
		/// <summary>
		/// Has the user just released the middle mouse button this frame?
		/// </summary>
		public static bool MouseMiddleJustReleased
		{
			get { return (!mouseButtonState[2] && lastMouseButtonState[2]); }
		}
		/// <summary>
		/// Has the user scrolled the mouse wheel UP this frame?
		/// </summary>
		public static bool MouseWheelUp
		{
			get { return mouseWheelDelta > 0; }
		}
		/// <summary>
		/// Has the user scrolled the mouse wheel DOWN this frame?
		/// </summary>
		public static bool MouseWheelDown
		{
			get { return mouseWheelDelta < 0; }
		}

		// Initialization ======================================================================== //

		/// <summary>
		/// Initializes all the default modules in the system
		/// Should be called when Mouse, Keyboard, and Joysticks are available
		/// </summary>
		public static void Initialize(RenderWindow app)
		{
			// INITIALIZE SPACES TO HOLD THE VARIABLES LISTED ABOVE
			lastMousePosX = new int[System.Enum.GetValues(typeof(ControlType)).Length];	// 0 == Mouse, so we make all of them
			// These arrays are indexed by ControlType, so slot 0 is the real mouse and later slots
			// hold the pointer positions driven by joysticks.
			lastMousePosY = new int[System.Enum.GetValues(typeof(ControlType)).Length];
			mousePosX = new int[System.Enum.GetValues(typeof(ControlType)).Length];
			mousePosY = new int[System.Enum.GetValues(typeof(ControlType)).Length];
			mouseDelta = new Vector2i[System.Enum.GetValues(typeof(ControlType)).Length];
			keyboardState = new bool[MAXKEYBOARDKEYS];				// Keyboards don't have numbers, so there's no naming convention. We just allocate the space.
			lastKeyboardState = new bool[MAXKEYBOARDKEYS];
			mouseButtonState = new bool[System.Enum.GetValues(typeof(mouseButtons)).Length];	// That's why it's number of mouse button.
			lastMouseButtonState = new bool[System.Enum.GetValues(typeof(mouseButtons)).Length];
			// A window made while a button is held (by the click that recreated it) must not read
			// that button as a new press.
			for (int i = 0; i < mouseButtonState.Length; ++i)
				mouseButtonState[i] = SFML.Window.Mouse.IsButtonPressed((SFML.Window.Mouse.Button)i);
			// Joystick arrays have one slot fewer than ControlType because the mouse has no
			// joystick entry; index 0 here is the first joystick.
			joyAxisStateX = new float[MAXJOYSTICKS];
			joyAxisStateY = new float[MAXJOYSTICKS];
			lastJoyAxisStateX = new float[MAXJOYSTICKS];
			lastJoyAxisStateY = new float[MAXJOYSTICKS];
			lastJoyButtonState = new bool[MAXJOYSTICKS][];
			joyButtonState = new bool[MAXJOYSTICKS][];
			for (int i = 0; i < MAXJOYSTICKS; ++i)
			{
				lastJoyButtonState[i] = new bool[MAXJOYSTICKBUTTONS];
				joyButtonState[i] = new bool[MAXJOYSTICKBUTTONS];
			}

			// Add and Equal, Subtract and Dash, and each top-row digit with its numpad digit read
			// as the same key, so either key of a pair triggers the same action.
			List<Keyboard.Key[]> keys = new List<Keyboard.Key[]>();
			keys.Add(new Keyboard.Key[] { Keyboard.Key.Add, Keyboard.Key.Equal });
			keys.Add(new Keyboard.Key[] { Keyboard.Key.LControl, Keyboard.Key.RControl } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.LAlt, Keyboard.Key.RAlt } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.Subtract, Keyboard.Key.Dash } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.LShift, Keyboard.Key.RShift } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.Num0, Keyboard.Key.Numpad0 } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.Num1, Keyboard.Key.Numpad1 } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.Num2, Keyboard.Key.Numpad2 } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.Num3, Keyboard.Key.Numpad3 } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.Num4, Keyboard.Key.Numpad4 } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.Num5, Keyboard.Key.Numpad5 } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.Num6, Keyboard.Key.Numpad6 } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.Num7, Keyboard.Key.Numpad7 } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.Num8, Keyboard.Key.Numpad8 } );
			keys.Add(new Keyboard.Key[] { Keyboard.Key.Num9, Keyboard.Key.Numpad9 } );

			equivalents = new Keyboard.Key[keys.Count][];
			for (int i = 0; i < equivalents.Length; ++i)
			{
				equivalents[i] = keys[i];
			}

			// LISTEN TO SFML CALLBACKS
			app.MouseWheelMoved += new EventHandler<MouseWheelEventArgs>(UpdateMouseWheelMoved);
			// Text, wheel and axis values arrive through these window events rather than by
			// polling, so they only change while the window dispatches its events.
			app.TextEntered += new EventHandler<TextEventArgs>(UpdateTextEvent);
			app.JoystickMoved += new EventHandler<JoystickMoveEventArgs>(UpdateJoyMoved);
		}

		// Methods =============================================================================== //

		/// <summary>
		/// Returns whether the passed ControlType has just pressed the button named in the passed ButtonAction (if that's valid)
		/// </summary>
		/// <param name="controltype"></param>
		/// <param name="buttonaction"></param>
		/// <returns></returns>
		public static bool GetActionButton(ControlType controltype, ButtonAction buttonaction)
		{
			if (controltype == ControlType.mouse)
			{
				if (buttonaction == ButtonAction.button0)
				{
					return (MouseLeftClick);
				}
				else if (buttonaction == ButtonAction.button1)
				{
					return (MouseLeftClick);
				}
			}
			else
			{
				if (buttonaction == ButtonAction.button0)
				{
					// ControlType values after mouse start at 1, so subtracting 1 gives the
					// joystick slot; joystick1 maps to slot 0.
					return (JoyButtonPressed((int)controltype - 1, 0));
				}
				else if (buttonaction == ButtonAction.button1)
				{
					return (JoyButtonPressed((int)controltype - 1, 1));
				}
			}
			// Any other ButtonAction, or the mouse with an action besides button0 and button1,
			// reports not pressed.
			return false;
		}
		/// <summary>
		/// Updates the state of all joystick axis
		/// </summary>
		static void UpdateJoyMoved(object sender, JoystickMoveEventArgs e)
		{
			if (e.Axis == Joystick.Axis.X) {
				// Readings within 15 of centre snap to exactly zero, so a resting stick does not
				// drift; beyond that the raw position is kept unscaled.
				if (Math.Abs(e.Position) <= JOYSTICKDEADZONE){
					// JoystickId indexes the array directly, so an id at or above MAXJOYSTICKS
					// throws.
					joyAxisStateX[e.JoystickId] = 0.0f;
				} else {
					joyAxisStateX[e.JoystickId] = e.Position;
				}
			}
			if (e.Axis == Joystick.Axis.Y) {
				if (Math.Abs(e.Position) <= JOYSTICKDEADZONE){
					joyAxisStateY[e.JoystickId] = 0.0f;
				} else {
					joyAxisStateY[e.JoystickId] = e.Position;
				}
			}
		}
		/// <summary>
		/// Checks for a specific button press on joystick 'joyIndex'
		/// </summary>
		static bool JoyButtonPressed(int joyIndex, int iKey)
		{
			if (!lastJoyButtonState[joyIndex][iKey] && joyButtonState[joyIndex][iKey])
				return true;
			return false;
		}
		/// <summary>
		/// Is the user holding down button iKey on joystick 'controltype'
		/// </summary>
		public static bool GetJoyButtonHeld(ControlType controltype, int iKey)
		{
			// GetJoyIndex maps every ControlType other than joystick1 to slot 1.
			return joyButtonState[GetJoyIndex(controltype)][iKey];
		}
		/// <summary>
		/// Returns an X and Y axis vector for a specific joystick 'controltype'
		/// </summary>
		public static Vector2f GetJoyPosition(ControlType controltype)
		{
			return new Vector2f(joyAxisStateX[GetJoyIndex(controltype)], joyAxisStateY[GetJoyIndex(controltype)]);
		}
		/// <summary>
		/// Returns an X and Y axis vector for a joystick at a specific index (for debugging)
		/// </summary>
		public static Vector2f GetJoyPositionByIndex(int index)
		{
			// Takes a raw slot, so index must be below MAXJOYSTICKS or the array access throws.
			return new Vector2f(joyAxisStateX[index], joyAxisStateY[index]);
		}
		/// <summary>
		/// Returns the X and Y position fo the mouse acting as a joystick
		/// </summary>
		public static Vector2i GetJoyMousePos(ControlType controltype)
		{
			// Indexed by the raw ControlType value, unlike the joystick arrays; slot 0 gives the
			// real mouse.
			return new Vector2i { X = mousePosX[(int)controltype], Y=mousePosY[(int)controltype] };
		}
		/// <summary>
		/// Getter that returns whether joystick 'index' is connected or not
		/// </summary>
		public static bool GetJoyConnectedByIndex(int index)
		{
			return Joystick.IsConnected((uint)index);
		}
		/// <summary>
		/// Fetches the index the joystick corresponds to
		/// </summary>
		static int GetJoyIndex(ControlType controltype)
		{
			switch(controltype)
			{
				case ControlType.joystick1:
					return 0;
				default:
					return 1;
			}
		}

		/// <summary>
		/// Updates the state of all keyboard-based text events
		/// </summary>
		static void UpdateTextEvent(object sender, TextEventArgs e)
		{
			for (int i = 0; i < e.Unicode.Length; i++)
			{
				// One rejected character discards the whole event, leaving any earlier text from
				// this frame in place.
				if (!charIsValid(e.Unicode[i]))
				{
					return;
				}
			}

			// Overwrites rather than appends, so with several text events in one frame only the
			// last one is kept.
			textInput = e.Unicode;
		}
		/// <summary>
		/// Less strict charisvalid() function that checks against OS's deemed illegal chars
		/// </summary>
		static bool charIsValid(char x)
		{
			// Keys such as BackSpace also arrive as text; their control characters are no text.
			if (char.IsControl(x))
				return false;

			// Go through all invalidfilenamechars
			for (int i = 0; i < System.IO.Path.GetInvalidFileNameChars().Length; ++i)
				if (x == System.IO.Path.GetInvalidFileNameChars()[i])
					return false;
			
			// Go through all invalidpathchars
			for (int i = 0; i < System.IO.Path.GetInvalidPathChars().Length; ++i)
				if (x == System.IO.Path.GetInvalidPathChars()[i])
					return false;

			return true;
		}
		/// <summary>
		/// Updates the state of all "scroll" events
		/// </summary>
		static void UpdateMouseWheelMoved(object sender, MouseWheelEventArgs e)
		{
			mouseWheelDelta = e.Delta;
		}
		/// <summary>
		/// Copies current state into the last-frame arrays before polling, so each "pressed" check
		/// compares this frame against the previous one; swapping these steps would make every edge
		/// test read false.
		/// </summary>
		public static void Update(int elapsedTime, ScreenManager mgr)
		{
			// We need to update the library to recognize updates for joysticks.
			Joystick.Update();

			// SET EXPECTATIONS FOR NEXT FRAME
			for (int i = 0; i < lastMousePosX.Length; ++i)
			{
				lastMousePosX[i] = mousePosX[i];
				lastMousePosY[i] = mousePosY[i];
			}
			for (int iButton = 0; iButton < System.Enum.GetValues(typeof(mouseButtons)).Length; ++iButton)
			{
				lastMouseButtonState[iButton] = mouseButtonState[iButton];
			}

			// KEYBOARD
			for (int i = 0; i < MAXKEYBOARDKEYS; ++i)
			{
				lastKeyboardState[i] = keyboardState[i];
			}
			// Joystick buttons and positions
			for (int i = 0; i < MAXJOYSTICKS; ++i)
			{
				for (int j = 0; j < MAXJOYSTICKBUTTONS; ++j)
				{
					lastJoyButtonState[i][j] = joyButtonState[i][j];
				}
				lastJoyAxisStateX[i] = joyAxisStateX[i];
				lastJoyAxisStateY[i] = joyAxisStateY[i];
			}

			// TEMP UPDATE KEYBOARD/MOUSE STATES
			for (int i = 0; i < MAXKEYBOARDKEYS; ++i)
			{
				// Every index below 320 is cast to Keyboard.Key and polled, including values the
				// enum does not name.
				if (Keyboard.IsKeyPressed((Keyboard.Key)i))
				{
					keyboardState[i] = true;
				}
				else
				{
					keyboardState[i] = false;
				}
			}
			// Updates ALL BUTTONS
			// We have mouse buttons, but this does nothing for joystick buttons
			for (int i = 0; i < System.Enum.GetValues(typeof(mouseButtons)).Length; ++i)
			{
				if (SFML.Window.Mouse.IsButtonPressed((SFML.Window.Mouse.Button)i))
				{
					mouseButtonState[i] = true;
				}
				else
				{
					mouseButtonState[i] = false;
				}
			}

			if (MouseLeftHeld) {
				// elapsedTime is in milliseconds; the timer, like MOUSECLICKTOLERANCE, in seconds.
				mouseLeftClickTimer += elapsedTime / 1000f;
			}

			// JOYSTICK BUTTONS UPDATE
			for (int i = 0; i < MAXJOYSTICKS; ++i)
			{
				for (int j = 0; j < MAXJOYSTICKBUTTONS; ++j)
				{
					if (Joystick.IsButtonPressed((uint)i, (uint)j))
					{
						joyButtonState[i][j]=true;
					}
					else
					{
						joyButtonState[i][j]=false;
					}
				}
			}

			// MOUSE UPDATE (THIS IS BAD)
			// Well... it gets the joystick thing to work, but I don't want the joystick to actually affect the mouse...
			for (int i = 0; i < mousePosX.Length; ++i)
			{
				// Only slot 0 reads the hardware mouse; the other slots move by stick deflection
				// and keep their position between frames.
				if (i == 0)
				{
					// If ControlType.Mouse == iController, then it's just mouse input
					mousePosX[0] = SFML.Window.Mouse.GetPosition(Globals.screenManager.App).X;
					mousePosY[0] = SFML.Window.Mouse.GetPosition(Globals.screenManager.App).Y;
				}
				else if (i == 1)
				{
					MoveJoystick(i, (int)GetJoyPosition(ControlType.joystick1).X, (int)GetJoyPosition(ControlType.joystick1).Y);
				}
				else
				{
					MoveJoystick(i, (int)GetJoyPosition(ControlType.joystick2).X, (int)GetJoyPosition(ControlType.joystick2).Y);
				}
				mouseDelta[i].X = mousePosX[i] - lastMousePosX[i];
				mouseDelta[i].Y = mousePosY[i] - lastMousePosY[i];
			}
		}
		static void MoveJoystick(int controlIndex, int x, int y)
		{
			// A second, wider dead zone: the stick must pass 40 on either axis before the pointer
			// moves at all.
			const int JOYDEADZONE = 40;
			const int MOUSECULLINGZONE = 100;

			if (Math.Abs(x) < JOYDEADZONE && Math.Abs(y) < JOYDEADZONE)
			{
				return;
			}

			Vector2f normalized = Helpers.normalize(new Vector2f(x, y));
			// Speed grows from 1 to 14 between deflections 40 and 100; for example a deflection of
			// 70 gives (70-40)/60 = 0.5 and a speed of 7.5 per frame.
			float speedPercent = Math.Max(Math.Abs(x),Math.Abs(y));
			speedPercent -= JOYDEADZONE;
			speedPercent /= (MOUSECULLINGZONE - JOYDEADZONE);
			// Past 100 the percent goes above 1, so the speed depends on Lerp clamping or not.
			float speed = Helpers.Lerp(1, 14, speedPercent);

			// Casting to int truncates toward zero, so a small diagonal component can round to no
			// movement on that axis.
			mousePosX[controlIndex] += (int)(normalized.X * speed);
			mousePosY[controlIndex] += (int)(normalized.Y * speed);

			// Keeps the pointer inside 0..videoWidth and 0..videoHeight, inclusive of the far
			// edge.
			if (mousePosX[controlIndex] < 0)
				mousePosX[controlIndex] = 0;
			if (mousePosX[controlIndex] > Globals.optionsData.videoWidth)
				mousePosX[controlIndex] = Globals.optionsData.videoWidth;
			if (mousePosY[controlIndex] < 0)
				mousePosY[controlIndex] = 0;
			if (mousePosY[controlIndex] > Globals.optionsData.videoHeight)
				mousePosY[controlIndex] = Globals.optionsData.videoHeight;
		}
		/// <summary>
		/// Called after every cycle to update state and clear variables that get set between frames
		/// </summary>
		public static void UpdateDone()
		{
			// Wheel and text come from events once per frame, so they are cleared here after the
			// frame has read them; calling this before game logic would hide them.
			mouseWheelDelta = 0;
			textInput = string.Empty;
			
			// The hold timer only resets once the button is up, so MouseLeftTimedRelease can still
			// read the full hold time in the release frame.
			if (!MouseLeftHeld)
				mouseLeftClickTimer = 0.0f;
		}
		/// <summary>
		/// Checks for a keyboard-specific key being pressed
		/// </summary>
		static bool KeyPressed(int iKey)
		{
			if (!lastKeyboardState[iKey] && keyboardState[iKey])
				return true;
			return false;
		}
		/// <summary>
		/// Checks for a mouse-specific key being pressed
		/// </summary>
		static bool MouseButtonPressed(int iButton)
		{
			if (!lastMouseButtonState[iButton] && mouseButtonState[iButton])
				return true;
			return false;
		}

		/// <summary>
		/// Getter that returns whether the use released the left mouse button within the tolerance value
		/// </summary>
		public static bool MouseLeftTimedRelease
		{
			// A release counts as a click only if it was short and the pointer did not move in
			// that frame.
			get { return (MouseLeftJustReleased && mouseLeftClickTimer < MOUSECLICKTOLERANCE && !MouseHasMoved); }
		}
	
		// VECTORED FUNCTIONS ==================================================================== //
	
		/// <summary>
		/// Getter that returns whether the user has just pressed a key (0 - 299)
		/// </summary>
		public static bool PressKey(Keyboard.Key key)
		{
			// Any key of the equivalence row triggers the check, not only the one passed.
			Keyboard.Key[] keys = GetEquivalentKeys(key);
			
			foreach (Keyboard.Key iKey in keys)
				if (KeyPressed((int)iKey))
					return true;

			return false;
		}
		/// <summary>
		/// Getter that returns whether the user is holding down a key (0 - 299)
		/// </summary>
		public static bool HoldKey(Keyboard.Key key)
		{
			Keyboard.Key[] keys = GetEquivalentKeys(key);

			foreach (Keyboard.Key iKey in keys)
				if (keyboardState[(int)iKey])
					return true;

			return false;
		}

		static Keyboard.Key[] GetEquivalentKeys(Keyboard.Key key)
		{
			for (int e = 0; e < equivalents.Length; ++e)
			{
				for (int i = 0; i < equivalents[e].Length; ++i)
				{
					if (equivalents[e][i] == key)
					{
						return equivalents[e];
					}
				}
			}

			// Keys with no equivalents get a one-element array, so the callers need no special
			// case.
			return new Keyboard.Key[]{key};
		}
	}
}
