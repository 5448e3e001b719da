/*
 * Menu slider whose value runs from 0 to 1 across the button, inset 14 pixels on each side. A left
 * press over the button starts a drag that lasts until the button is released anywhere. While
 * dragging, the mouse x is mapped into that range, and each change of value calls DoClick so the
 * handler can read SliderTransition. SetSliderTransition sets the value from amounts, for example
 * 30 of 120 gives 0.25.
 */
using System;
using System.Drawing;
using SFML.Window;

namespace bounty1
{
    public class SliderButton : MenuButton
    {
        float sliderTransition;
        /// <summary>
        /// The value last reported through DoClick, so holding the mouse still does not fire the
        /// handler again.
        /// </summary>
        float lastSliderTransition; //used to check for change in slider value
        bool isActive;
        public float SliderTransition
        {
            get
            {
                return sliderTransition;
            }
        }

        float chimeTimer;
        public SliderButton(int centerX, int centerY, int Width, int Height, EventHandler<EventArgs> clickEvent) : base(centerX, centerY, Width, Height, clickEvent)
        {
        }
        public void SetSliderTransition(float curAmount, float maxAmount)
        {
            sliderTransition = curAmount / maxAmount;
        }
      
        public override void UpdateInput(int elapsedTime)
        {
            Rectangle r = GetSliderBoundary();
            bool isHover;

            // Hover uses the full button rectangle with its edges excluded, while the value uses
            // the narrower GetSliderBoundary.
            if (InputManager.MousePosX > positionX - width / 2 && //mouse pos is within button AND
                InputManager.MousePosX < positionX + width / 2 &&
                InputManager.MousePosY > positionY - height / 2 &&
                InputManager.MousePosY < positionY + height / 2)
            {
                isHover = true;
            }
            else
            {
                isHover = false;
            }

            //If the button was clicked
            if (isHover && InputManager.MouseLeftClick)
            {
                isActive = true;
            }
            else if (InputManager.MouseLeftJustReleased)
            {
                isActive = false;
            }
            
            //Hover transition
            if (isHover)
            {
                hoverTransition = Helpers.Transition(elapsedTime, hoverTransition, 0.2f);
            }
            else
            {
                hoverTransition = Helpers.Transition(elapsedTime, hoverTransition, -0.2f);
            }

            //slider
            if (!isActive)
            {
                return;
            }
            
            // Example: a 200-wide button centred at x 400 gives a boundary starting at 314 with
            // width 172, so mouse x 400 yields 86 / 172 = 0.5, and positions past either end clamp
            // to 0 or 1.
            float transitionPos = InputManager.MousePosX - r.X;

            if (transitionPos < 0)  { transitionPos = 0; }
            
            sliderTransition = Helpers.Clamp(transitionPos / r.Width, 0.0f, 1.0f);

            if (lastSliderTransition != sliderTransition)
            {
                chimeTimer -= elapsedTime;
                if (chimeTimer <= 0)
                {
                    chimeTimer = 0.1f;

                    float pitch = Helpers.Lerp(0.75f, 1.5f, sliderTransition);
                }
                
                
                lastSliderTransition = sliderTransition;

                DoClick();
            }
        }
        /// <summary>
        /// Inflate(-14, 0) moves X right by 14 and shrinks Width by 28; UpdateInput and Draw both
        /// use this rectangle.
        /// </summary>
        public Rectangle GetSliderBoundary()
        {
            //left, top, width, height
            Rectangle r = new Rectangle(positionX - width / 2, positionY - height / 2, width, height);
            r.Inflate(-14, 0); //makes a little less wide

            return r;
        }
          
        public override void Draw(Vector2f offset)
        {
            Rectangle r = GetSliderBoundary();
            int sliderAreaLeft = r.X;
            int sliderAreaRight= r.X + r.Width;

            float sliderX = Helpers.Lerp(sliderAreaLeft, sliderAreaRight, sliderTransition);

            DrawLabel(offset);
        }
    }
}
