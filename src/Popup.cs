/*
 * Dialog screen that shows a title, word-wrapped text and buttons over a dimmed background.
 * `BaseConstructor` measures the wrapped text, sizes the box (widening it to fit the longest line,
 * then clamping to the video size), and records the starting positions of the buttons and text.
 * `UpdateInput` lets the user drag the box by clicking outside the buttons; one clamped offset
 * moves every element so the box stays on screen. OK, Return, Escape or Space close the dialog and
 * raise `doneEvent`.
 */
using SFML.Graphics;
using SFML.Window;
using System;
using System.Linq;

namespace bounty1
{
    // class object that ripped out all mouse and overlay array stuff from screenmanager.
    // this is to support the addition of multiple popup screens.
    // so mostly we have an overlay screen
    class Popup : Screen
    {

        protected const int MARGIN = 40;                                  // pad en texto desde el taskbar
        protected const int TOPMARGIN = 100;                              // mas pad extra superior para titulo.
        protected const int TEXT_OFFSET_Y = 23;
        protected int windowWidth = 400;

        protected Text stringTitle;
        protected Text stringText;
        protected string displayTitle;
        private string displayString;

        protected int windowHeight;
        protected int textBoxHeight;
        protected MenuButton[] buttons;

        /// <summary>
        /// Free fields that callers can attach to the popup; nothing here reads them.
        /// </summary>
        public int parameter0;
        public string parameterStr0;
        public string parameterStr1;

        public string DisplayString
        {
            get { return displayString; }
        }

        /// <summary>
        /// Undragged button positions, which the drag offset is added to.
        /// </summary>
        private int[] buttonPositionsX;
        private int[] buttonPositionsY;
        private int dragLastPosX;
        private int dragLastPosY;
        protected int dragOffsetX;
        protected int dragOffsetY;
        private bool isDragging;

        private RectangleShape bgBox;
        private Vector2f screenCenter;
        private Vector2f stringTitlePos;
        private Vector2f stringTextPos;

        public event EventHandler<EventArgs> doneEvent;

        public bool draggable = true;
        
        public Popup(string title, string text, int width)
        {
            windowWidth = width;
            BaseConstructor(title, text);
        }

        public Popup(string title, string text)
        {
            BaseConstructor(title, text);
        }

        /// <summary>
        /// The box is 200 px taller than the wrapped text. The OK button sits 53 px (30 +
        /// `TEXT_OFFSET_Y`) below the text's half-height. For example, with text 100 px high, the
        /// button is at center.Y + 103.
        /// </summary>
        public virtual void BaseConstructor(string title, string text)
        {
            stringTitle = new Text(title, TextManager.GetFont(Fonts.thin), 28);
            stringTitle.Color = Color.Black;
            stringText = new Text(text, TextManager.GetFont(Fonts.bold), 20);
            stringText.Color = Color.Black;
            displayTitle = title;
            displayString = TextManager.StringWrap(stringText, windowWidth - 80, Fonts.Default);
            textBoxHeight = (int)TextManager.GetStringHeight(displayString, Fonts.Default, 20f);
            windowHeight = textBoxHeight + 200;
            Vector2f center = Helpers.GetScreenCenter();

            int buttonPositionX = (int)center.X;
            int buttonPositionY = (int)center.Y + textBoxHeight / 2 + 30 + TEXT_OFFSET_Y;

            var okButton = new MenuButton(buttonPositionX, buttonPositionY, 60, 60, OnOK);
            okButton.SetName("OK");
            buttons = new MenuButton[1] { okButton };

            // Records the undragged button positions. A subclass that replaces `buttons` must call
            // this again, or dragging uses stale or mismatched arrays.
            InitializeButtons();

            // resize to stringwidth if smaller
            foreach (string s in displayString.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
            {
                int stringWidth = (int)TextManager.GetStringWidth(s, Fonts.Default, 0.6f);
                if (stringWidth > windowWidth - 80) windowWidth = stringWidth + 80;
            }

            // resize to videoresize if smaller (goddamn these cases)
            windowWidth = Math.Min(windowWidth, Globals.optionsData.videoWidth - 4);
            windowHeight = Math.Min(windowHeight, Globals.optionsData.videoHeight - 4);

            // bgbox
            bgBox = new RectangleShape(new Vector2f(windowWidth, windowHeight));
            bgBox.Origin = new Vector2f(bgBox.Size.X / 2, bgBox.Size.Y / 2);
            bgBox.Position = center;

            screenCenter = center;

            // title
            stringTitle.Position = screenCenter + new Vector2f(windowWidth / -2 + 10, windowHeight / -2);
            stringText.Position = screenCenter + new Vector2f(windowWidth / -2 + 10, windowHeight / -2 + 50);
            stringTitlePos = stringTitle.Position;
            stringTextPos = stringText.Position;
        }

        protected void InitializeButtons()
        {
            buttonPositionsX = new int[buttons.Length];
            buttonPositionsY = new int[buttons.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                buttonPositionsX[i] = buttons[i].PositionX;
                buttonPositionsY[i] = buttons[i].PositionY;
            }
        }


        /// <summary>
        /// Exits before raising `doneEvent`, so handlers run while the screen is already leaving.
        /// </summary>
        protected virtual void OnOK(object sender, EventArgs e)
        {
            AudioManager.PlaySound("click");
            ExitScreen();
            if (doneEvent != null)
            {
                doneEvent.Invoke(this, new System.EventArgs());
            }
        }


        protected virtual void UpdateKeyPresses()
        {
            // okay and cancel keys
            if (InputManager.PressKey(Keyboard.Key.Return) || InputManager.PressKey(Keyboard.Key.Escape) || InputManager.PressKey(Keyboard.Key.Space))
            {
                OnOK(null, null);
            }
        }

        public override void UpdateInput(int elapsedTime)
        {
            // While dragging, buttons get no input, so releasing over a button doesn't click it.
            bool isHovering = false;

            // wait, should buttons be screen-relative or should they be virtual screen positions?
            if (!isDragging)
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].UpdateInput(elapsedTime);
                    if (buttons[i].IsHovering) isHovering = true;
                }
            }

            // draggin' time
            if (!isHovering && InputManager.MouseLeftClick)
            {
                Vector2f screenCenter = Helpers.GetScreenCenter();

                // A drag starts only from a click inside the box's current, already offset
                // rectangle that isn't on a button, and only if `draggable` is set.
                if (InputManager.MousePosX > screenCenter.X + dragOffsetX - windowWidth / 2 &&
                    InputManager.MousePosX < screenCenter.X + dragOffsetX + windowWidth / 2 &&
                    InputManager.MousePosY > screenCenter.Y + dragOffsetY - windowHeight / 2 &&
                    InputManager.MousePosY < screenCenter.Y + dragOffsetY + windowHeight / 2 &&
                    draggable)
                {
                    // Storing the mouse position minus the existing offset lets the new offset
                    // continue from where the box already is instead of snapping back.
                    dragLastPosX = InputManager.MousePosX - dragOffsetX;
                    dragLastPosY = InputManager.MousePosY - dragOffsetY;
                    isDragging = true;
                }
            }

            UpdateKeyPresses();

            if (isDragging)
            {
                if (InputManager.MouseLeftHeld)
                {
                    dragOffsetX = InputManager.MousePosX - dragLastPosX;
                    dragOffsetY = InputManager.MousePosY - dragLastPosY;

                    int width = Globals.optionsData.videoWidth;
                    int height = Globals.optionsData.videoHeight;

                    // Clamps the offset so the box stays on screen. With a 1280 px wide video and
                    // a 400 px box, X is held within [-440, 440].
                    int drag_MaxX = width / 2 - windowWidth / 2;
                    if (dragOffsetX > drag_MaxX) dragOffsetX = drag_MaxX;
                    int drag_MinX = width / -2 + windowWidth / 2;
                    if (dragOffsetX < drag_MinX) dragOffsetX = drag_MinX;

                    int drag_MaxY = height / 2 - windowHeight / 2;
                    if (dragOffsetY > drag_MaxY) dragOffsetY = drag_MaxY;
                    int drag_MinY = height / -2 + windowHeight / 2;
                    if (dragOffsetY < drag_MinY) dragOffsetY = drag_MinY;

                    for (int i = 0; i < buttons.Length; i++)
                    {
                        buttons[i].SetPosition(buttonPositionsX[i] + dragOffsetX, buttonPositionsY[i] + dragOffsetY);
                    }

                    bgBox.Position = new Vector2f(screenCenter.X + dragOffsetX, screenCenter.Y + dragOffsetY);
                    stringTitle.Position = new Vector2f(stringTitlePos.X + dragOffsetX, stringTitlePos.Y + dragOffsetY);
                    stringText.Position = new Vector2f(stringTextPos.X + dragOffsetX, stringTextPos.Y + dragOffsetY);
                }
                else
                {
                    // Releasing the mouse ends the drag and keeps the last offset.
                    isDragging = false;
                }
            }
        }


        public override void Draw2D(int elapsedTime)
        {
            
            // The screen is dimmed up to alpha 64 as `Transition` goes from 0 to 1.
            DrawManager.DrawFill(Helpers.Lerp(Color.Transparent, new Color(0, 0, 0, 64), Transition), 1f);

            Vector2f center = Helpers.GetScreenCenter();

            Vector2f transitionOffset = new Vector2f(0f, 0f);
            transitionOffset.Y += Helpers.PopLerp(-center.Y - windowHeight / 2, MARGIN, 0f, Transition);

            // drag offset
            center += transitionOffset;
            center.X += dragOffsetX;
            center.Y += dragOffsetY;

            DrawManager.Draw(bgBox);
            DrawManager.Draw(stringText);
            DrawManager.Draw(stringTitle);
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Draw();
            }
        }
    }
}
