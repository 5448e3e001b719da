/*
 * Keeps the on-screen message list, drops messages flagged for deletion and stacks the visible
 * ones in a column near the bottom-left of the window. Update walks the list backwards so RemoveAt
 * does not skip entries, sets isHovering if any message reports a hover, and restacks after
 * deletions. Messages in the calling state stay out of the stack until AnswerCalls turns them
 * unread. AddTextMessage adds a message already unread and restacks at once.
 */
using System;
using System.Collections.Generic;
using SFML.Window;
using SFML.Graphics;

namespace bounty1
{
	public class Messenger
	{
		private List<Message> messages;
		
		public bool isHovering;
		
		public Messenger()
		{
			messages = new List<Message>();
		}
		
		public void Update(int elapsedTime)
		{
			//Delete and update messages
			bool _globalHover = false;
			int messagesDeleted = 0;
			
			for (int i = messages.Count - 1; i >= 0; i--)
			{
				if (messages[i].shouldDelete)
				{
					messages.RemoveAt(i);
					messagesDeleted++;
					continue;
				}
				
				if (messages[i].Update(elapsedTime) == true)
				{
					_globalHover = true;
				}
			}
			
			isHovering = _globalHover;
			
			if (messagesDeleted > 0)
			{
				//if any where deleted, order what's left.
				OrderMessages();
			}
		}
		
		private void OrderMessages()
		{
			//Count number of messages that aren't calls and take off 1 for spacing
			//Then apply spacing in that direction.
			int activeMessages = 0;

			for (int i = 0; i < messages.Count; i++)
			{
				if (messages[i].GetMessageState != Message.MessageState.inactive && messages[i].GetMessageState != Message.MessageState.calling)
				{
					activeMessages++;
				}
			}
			
			// Subtracting one makes originPos the top slot, so the last message sits at height
			// minus 144. With a 600-pixel-tall window and 3 stacked messages, the origin is 600 -
			// 144 - 2*56 = 344, and the slots are 344, 400 and 456.
			activeMessages--;
			
			Vector2f originPos = new Vector2f(40, Globals.screenManager.App.Size.Y - 144 - (activeMessages * 56));

			int spaces = 0;
			
			for (int i = 0; i < messages.Count; i++)
			{
				if (messages[i].GetMessageState != Message.MessageState.inactive && messages[i].GetMessageState != Message.MessageState.calling)
				{
					messages[i].SetPosition(originPos + new Vector2f(0, spaces * 56));
					spaces++;
				}
			}
		}
		
		public bool AnswerCalls()
		{
			int activeMessages = 0;
			
			for (int i = 0; i < messages.Count; i++)
			{
				if (messages[i].GetMessageState != Message.MessageState.inactive)
				{
					activeMessages++;
				}
			}
			
			activeMessages--;

			// Unlike OrderMessages, this count includes calling messages, because they become
			// unread below and each needs a slot.
			Vector2f originPos = new Vector2f(40, Globals.screenManager.App.Size.Y - 144 - (activeMessages * 56));
			
			int answeredCalls = 0;
			int slot = 0;
			
			for (int i = 0; i < messages.Count; i++)
			{
				if (messages[i].GetMessageState != Message.MessageState.inactive)
				{
					if (messages[i].GetMessageState == Message.MessageState.calling)
					{
						messages[i].SetState(Message.MessageState.unread);
						answeredCalls++;
					}
					
					messages[i].SetPosition(originPos + new Vector2f(0, slot++ * 56));
				}
			}
			
			// The sound plays once, however many calls were answered in this pass.
			if (answeredCalls > 0)
				AudioManager.PlaySound("warble");
			
			return answeredCalls > 0;
		}
		
		/// <summary>
		/// Queued with a delay; it is not stacked until AnswerCalls or OrderMessages runs.
		/// </summary>
		public void AddMessage(string title, string text, Associate owner, float delaySeconds)
		{
			AddMessage(title, text, owner, delaySeconds, null);
		}
		
		public void AddMessage(string title, string text, Associate owner, float delaySeconds, EventHandler<EventArgs> _readEvent)
		{
			Message newmessage = new Message(this, title, text, delaySeconds);
			newmessage.SetOwnerAssociate(owner);
			newmessage.SetReadEvent(_readEvent);
			
			// No sound and no restack here, so the message keeps whatever state the Message
			// constructor gives it.
			messages.Add(newmessage);
		}
		
		public void AddTextMessage(string title, string text, Associate owner, float delaySeconds)
		{
			Message newmessage = new Message(this, title, text, delaySeconds);
			newmessage.SetOwnerAssociate(owner);
			newmessage.SetState(Message.MessageState.unread);
			
			messages.Add(newmessage);
			
			AudioManager.PlaySound("warble");
			
			OrderMessages();
		}
		
		public void Draw()
		{
			for (int i = 0; i < messages.Count; i++)
			{
				messages[i].Draw();
			}
		}
	}
}
