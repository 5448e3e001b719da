using System;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    /// <summary>
    /// One phone text message. It waits inactive for its delay, then calls (the phone rings)
    /// until the player answers, and is then shown as an unread box until the player dismisses it
    /// with a click or the Delete key. One Delete press dismisses one message: the newest unread
    /// one, since Messenger updates its list from the end.
    /// </summary>
    public class Message
    {
        public enum MessageState
        {
            inactive,
            calling,
            unread
        }

        private const int BOXHEIGHT = 50;
        private const int MARGIN = 8;

        private MessageState messageState;
        public MessageState GetMessageState { get { return messageState; } }

        public bool shouldDelete;

        private float delayTimer; // seconds
        private Associate ownerAssociate;
        private EventHandler<EventArgs> readEvent;

        private RectangleShape box;
        private Text titleText;
        private Text bodyText;
        private bool isHovering;

        // Globals.worldTimer of the frame whose Delete press already dismissed a message.
        private static float deleteKeyTime = -1;

        public Message(Messenger owner, string title, string text, float delaySeconds)
        {
            messageState = MessageState.inactive;
            delayTimer = delaySeconds;

            titleText = new Text(title, TextManager.GetFont(Fonts.bold), 18);
            titleText.Color = Globals.BUTTONHOVERCOLOR;
            bodyText = new Text(text, TextManager.GetFont(Fonts.Default), 18);
            bodyText.Color = Color.White;

            float width = Math.Max(titleText.GetLocalBounds().Width, bodyText.GetLocalBounds().Width) + MARGIN * 2;
            box = new RectangleShape(new Vector2f(width, BOXHEIGHT));
            box.OutlineColor = Globals.BUTTONCOLOR;
            box.OutlineThickness = 2;
        }

        /// <summary>
        /// Becoming unread is when the player hears the message (a call answered, or a text shown
        /// at once): an associate who sent it starts waiting at their building from now (game
        /// minutes), which Building and PhoneScreen read.
        /// </summary>
        public void SetState(MessageState state)
        {
            if (state == MessageState.unread && messageState != MessageState.unread && ownerAssociate != null)
            {
                ownerAssociate.SetWaitingTime(Globals.time);
            }

            messageState = state;
        }

        public void SetOwnerAssociate(Associate owner)
        {
            ownerAssociate = owner;
        }

        public void SetReadEvent(EventHandler<EventArgs> _readEvent)
        {
            readEvent = _readEvent;
        }

        /// <summary>
        /// Position of the top left corner of the box.
        /// </summary>
        public void SetPosition(Vector2f pos)
        {
            box.Position = pos;
            titleText.Position = pos + new Vector2f(MARGIN, 2);
            bodyText.Position = pos + new Vector2f(MARGIN, 24);
        }

        /// <summary>
        /// Returns true while the mouse is over the unread box.
        /// </summary>
        public bool Update(int elapsedTime)
        {
            isHovering = false;

            if (messageState == MessageState.inactive)
            {
                delayTimer -= elapsedTime / 1000f;
                if (delayTimer <= 0)
                {
                    messageState = MessageState.calling;
                    Globals.player.GetHud.StartPhoneRing();
                }
            }
            else if (messageState == MessageState.unread)
            {
                isHovering = InputManager.MousePosX > box.Position.X &&
                    InputManager.MousePosX < box.Position.X + box.Size.X &&
                    InputManager.MousePosY > box.Position.Y &&
                    InputManager.MousePosY < box.Position.Y + box.Size.Y;

                bool deleteKey = InputManager.PressKey(Keyboard.Key.Delete) && deleteKeyTime != Globals.worldTimer;
                if (deleteKey)
                {
                    deleteKeyTime = Globals.worldTimer;
                }

                if ((isHovering && InputManager.MouseLeftClick) || deleteKey)
                {
                    Dismiss();
                }
            }

            return isHovering;
        }

        /// <summary>
        /// Messenger removes it on its next update; the read event fires now.
        /// </summary>
        private void Dismiss()
        {
            shouldDelete = true;

            if (readEvent != null)
            {
                readEvent(this, EventArgs.Empty);
            }
        }

        public void Draw()
        {
            if (messageState != MessageState.unread)
            {
                return;
            }

            box.FillColor = isHovering ? new Color(64, 64, 64, 224) : new Color(0, 0, 0, 192);
            DrawManager.Draw(box);
            DrawManager.Draw(titleText);
            DrawManager.Draw(bodyText);
        }
    }
}
