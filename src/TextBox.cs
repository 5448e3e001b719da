/*
 * Keeps an editable string with an insertion index and turns each frame's typed text, special
 * keys, mouse clicks and Ctrl+V into edits of that string. Update is meant to run every frame: it
 * advances the blink and key-repeat timers, inserts at most one typed character, then handles
 * Home/End, Return, one of Left, Right, Backspace or Delete, mouse placement and paste. Edits keep
 * cursorIndex between 0 and the string length through Helpers.Clamp. Draw wraps the text to
 * maxWidth when that is positive and renders it with the fade factor applied to its color.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using SFML;
using SFML.Graphics;
using SFML.Window;
using SFML.Audio;
using System.Linq;

using Color = SFML.Graphics.Color;
using Point = System.Drawing.Point;
using System.Windows;


namespace bounty1
{
    public class TextBox
    {
        //a textbox is a single line/no newlines

        const int INITIALDELAY = 300;
        /// <summary>
        /// Held arrow, Backspace or Delete keys act once, wait 300 ms, then repeat every 20 ms; the
        /// blink timer swings between 500 and -500.
        /// </summary>
        const int HOLDDELAY = 20;
        const float CURSORBLINKMAX = 500f;
        public bool allowCarriageReturn;//allow newlines
        /// <summary>
        /// A non-positive maxWidth turns wrapping off; maxLength -1 means no limit, while 0 makes
        /// Update ignore all input.
        /// </summary>
        public int maxWidth = -1;
        public int maxLength = -1;
        public bool onlyNumbers;

        public Color textColor = Color.Black;
    
        private String finalString = "";
        private Fonts fontName;
        public float fontSize;
        
        private bool drawCursor = true;
        private float cursorBlinkTime = 0f;
        private float specialKeyTimer = 0f;//enforce the initial delay, and slowdown of key holding
        /// <summary>
        /// Insertion index, from 0 (before the first character) to finalString.Length (after the
        /// last).
        /// </summary>
        private int cursorIndex = 0;

        private Vector2f position;


        public string FinalString
        {
            get
            {
                return finalString;
            }
        }

        public Vector2f Position
        {
            get
            {
                return position;
            }
        }

        public TextBox(Vector2f pos, Fonts font, float size)
        {
            position = pos;
            fontName = font;
            fontSize = size;
        }

        private bool isValidString()
        {
            // A non-positive limit accepts anything; otherwise the string must still be shorter
            // than the limit, so with maxLength 5 a 4-character string takes one more character
            // and a 5-character one takes none.
            if (maxLength <= 0)
            {
                //no limit
                return true;
            }

            if(finalString == null)
            {
                return false;
            }

            if(maxLength > 0 && finalString.Length >= maxLength)
            {
                return false;
            }

            return true;
        }

        public void SetPosition(float x, float y)
        {
            position.X = x;
            position.Y = y;
        }

        public void SetCursorToEnd()
        {
          

            if (string.IsNullOrEmpty(finalString))
            {
                //blank space already
                return;
            }

            cursorIndex = finalString.Length;
        }

        /// <summary>
        /// The caret is kept inside the new string.
        /// </summary>
        public void SetFinalString(String text)
        {
            finalString = text;
            // Clamping stops an old index from pointing past the end of a shorter new string; an
            // index of 8 with a 3-character string becomes 3.
            cursorIndex = Helpers.Clamp(cursorIndex, 0, finalString.Length);
        }

        private bool IsNumber(string txt)
        {
            // Only a single ASCII digit matches, since CreateString passes one character at a
            // time.
            string[] numbers = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

            for (int num = 0; num < numbers.Length; num++)
            {
                if (string.Compare(txt, numbers[num]) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        private void CreateString()
        {
            string text = InputManager.TextInput;

            // Only a single character of text input per frame is accepted; longer or empty input
            // is ignored.
            if (text.Length > 1)
            {
                return;
            }

            if (text.Length <= 0)
            {
                return;
            }

            if (onlyNumbers)
            {
                if (!IsNumber(text))
                {
                    return;
                }
            }

            // At or past the end the character is appended, otherwise it is inserted before the
            // cursor, and the cursor then steps past it.
            if (cursorIndex >= finalString.Length)
            {
                finalString += InputManager.TextInput;
            }
            else
            {
                finalString = finalString.Insert(cursorIndex, text);
            }

            CursorIndexRight();
        }

        private void AddLineBreak()
        {
           

            if (cursorIndex >= finalString.Length)
            {
                finalString += "\n";
            }
            else
            {
                finalString = finalString.Insert(cursorIndex, "\n");
            }

            CursorIndexRight();
        }


        private void Backspace()
        {
            if (cursorIndex <= 0)
            {
                return;
            }

            if (finalString.Length <= 0)
            {
                //blank
                return;
            }

            if (cursorIndex - 1 > finalString.Length)
            {
                return;
            }

            try
            {
                // Removes the character before the cursor and steps the cursor back to where it
                // was removed.
                finalString = finalString.Remove(cursorIndex - 1,1);
                CursorIndexLeft();

            }catch { }
            

        }

        private void Delete()
        {
            //delete the character after the cursor

           

            if (cursorIndex >= finalString.Length)
            {
                return;
            }

            if (finalString.Length <= 0)
            {
                //blank
                return;
            }

            try
            {
               // The cursor stays put, since the removed character was after it.
               finalString = finalString.Remove(cursorIndex, 1);
            }
            catch { }
        }

        private void CursorIndexLeft()
        {
            //move the insertion cursor to the left by 1 position

            cursorIndex = Helpers.Clamp(cursorIndex - 1, 0, finalString.Length);
        }

        private void CursorIndexRight()
        {
            //move the insertion cursor to the right by 1 position

            cursorIndex = Helpers.Clamp(cursorIndex + 1, 0, finalString.Length);
        }

        public void Update(int elapsedTime)
        {
            //timer for blinking the cursor
            cursorBlinkTime -= elapsedTime;
            // The timer counts down to -500 and then jumps back to 500, so a cursor shown only
            // while it is positive would be on and off for about 500 ms each.
            if (cursorBlinkTime <= -CURSORBLINKMAX)
            {
                cursorBlinkTime = CURSORBLINKMAX;
            }

            if (maxLength == 0)
            {
                //cannot accept text
                return;
            }

            //create the string
           
            if (InputManager.TextInput.Length > 0)
            {
                // Typing is only allowed while the length limit has not been reached.
                if (isValidString())
                {
                    CreateString();
                }
            }

            //update delay timer
            if (specialKeyTimer > 0f)
            {
                specialKeyTimer -= elapsedTime;
            }

            //set cursor to start or end
            if (InputManager.PressKey(Keyboard.Key.Home))
            {
                cursorIndex = 0;
            }
            else if(InputManager.PressKey(Keyboard.Key.End))
            {
                cursorIndex = finalString.Length;
            }


         
            if (InputManager.PressKey(Keyboard.Key.Return))
            {
                if (allowCarriageReturn)
                {
                    AddLineBreak();
                }
            }

            if (InputManager.HoldKey(Keyboard.Key.Left)) //goes left
            {
                // While the repeat delay runs, this returns from Update, so mouse placement and
                // paste below are skipped for that frame.
                if (specialKeyTimer > 0f)
                {
                    return;
                }

                // A fresh press starts the 300 ms initial delay; holding on after it expires uses
                // the 20 ms repeat delay.
                if (InputManager.PressKey(Keyboard.Key.Left))
                {
                    specialKeyTimer = INITIALDELAY;
                }
                else
                {
                    specialKeyTimer = HOLDDELAY;
                }

                CursorIndexLeft();
            }
            else if(InputManager.HoldKey(Keyboard.Key.Right))//goes right
            {
                if (specialKeyTimer > 0f)
                {
                    return;
                }

                if (InputManager.PressKey(Keyboard.Key.Right))
                {
                    specialKeyTimer = INITIALDELAY;
                }
                else
                {
                    specialKeyTimer = HOLDDELAY;
                }

                CursorIndexRight();
            }
            else if(InputManager.HoldKey(Keyboard.Key.BackSpace))
            {
                if(finalString == null)
                {
                    return;
                }

                if (specialKeyTimer > 0f)
                {
                    return;
                }

                if (InputManager.PressKey(Keyboard.Key.BackSpace))
                {
                    specialKeyTimer = INITIALDELAY;
                }
                else
                {
                    specialKeyTimer = HOLDDELAY;
                }

                Backspace();
            }
            else if(InputManager.HoldKey(Keyboard.Key.Delete))
            {
                if (finalString == null)
                {
                    return;
                }

                if (specialKeyTimer > 0f)
                {
                    return;
                }

                if (InputManager.PressKey(Keyboard.Key.Delete))
                {
                    specialKeyTimer = INITIALDELAY;
                }
                else
                {
                    specialKeyTimer = HOLDDELAY;
                }

                Delete();
            }
            else
            {
                //reset on release key
                specialKeyTimer = 0f;
            }
            

            if(InputManager.MouseLeftClick)
            {
               // A negative result from the character lookup leaves the cursor where it was.
               int index = IndexClosestToPoint(new Vector2f(InputManager.MousePosX, InputManager.MousePosY));
               if(index >= 0)
               {
                    cursorIndex = index;
               }
            
            }

            //copy and paste
            if(InputManager.HoldKey(Keyboard.Key.LControl) && InputManager.PressKey(Keyboard.Key.V))
            {
                //paste the clipboard
                var text = GetClipboardData();
                if(text == null)
                {
                    return;
                }
                // Only clipboard text that came back as a string is used, and it replaces the
                // whole content rather than being inserted at the cursor.
                if(text.GetType() != typeof(string))
                {
                    return;
                }

                SetFinalString(text.ToString());
            }
            
        }

        public static object GetClipboardData()
        {
            object ret = null;
            ThreadStart work = () =>
            {
                var iData = Clipboard.GetDataObject();
                if (iData != null && iData.GetDataPresent(DataFormats.Text))
                {
                    ret = iData.GetData(DataFormats.Text);
                }
            };

            // Windows Forms clipboard access needs a single-threaded apartment, so from any other
            // apartment the work runs on a temporary STA thread, and Join waits for it before ret
            // is read.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                var thread = new Thread(work);
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
            }
            else
            {
                work.Invoke();
            }
            return ret;
        }

        private int IndexClosestToPoint(Vector2f point)
        {
            // The same wrapping as Draw is applied, so click positions map onto the text as it is
            // shown.
            string wrappedFinalString = finalString;
            if (maxWidth > 0)
            {
                wrappedFinalString = TextManager.StringWrap(finalString, maxWidth, fontName, fontSize);
            }

            return TextManager.GetCharacterPosition(wrappedFinalString, position, point, fontName, fontSize);
        }

        public void ShowCursor(bool value)
        {
            drawCursor = value;
        }

        public void Draw(int elapsedTime)
        {
            Draw(elapsedTime, new Vector2f(0f, 0f), 1f);
        }

        public void Draw(int elapsedTime, Vector2f offset, float transition)
        {
            // transition scales the color through Helpers.fadeColor; the one-argument overload
            // passes 1 with no offset.
            Color drawColor = Helpers.fadeColor(textColor, transition);

            string wrappedFinalString = finalString;
            if (maxWidth > 0)
            {
                wrappedFinalString = TextManager.StringWrap(finalString, maxWidth, fontName, fontSize);
            }


            Vector2f drawPos = position + offset;

            Text text = new Text(wrappedFinalString, TextManager.GetFont(fontName), (uint)fontSize);
            text.Color = drawColor;
            text.Position = drawPos;
            DrawManager.Draw(text);

            if (drawCursor && cursorBlinkTime > 0f)
            {
            }
        }
    }
}
