/*
 * Shows the bounty board: a scrolling list of jobs from the shared Globals.bountyjobs list, an
 * exit button, and a wobbling highlight over the job under the mouse. On the first input update it
 * pays out any of the player's active bounties that are ready to be claimed. The payout goes
 * through a popup whose done event adds the cash. Clicking a hovered job activates it and hands it
 * to the player. Scrolling only changes a vertical offset shared by the title, the job rows and
 * the highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
	public class BountyScreen : Screen
	{
		private Text title;
		private RectangleShape highlightbox;

		private List<MenuButton> buttons;
		private int buttonOffset;
		/// <summary>
		/// Set after the one claim check in UpdateInput, so later frames don't scan the player's
		/// bounties again.
		/// </summary>
		private bool hasCheckedClaimedBounties;

		public BountyScreen()
		{
			title = new Text("BOUNTY STATION", TextManager.GetFont(Fonts.thin), 64);
			title.Position = new Vector2f(20, 30);

			buttons = new List<MenuButton>();

			MenuButton exitbtn = new MenuButton((int)Globals.screenManager.App.Size.X - 120, (int)Globals.screenManager.App.Size.Y - 40, 200, 45, OnClickExit);
			exitbtn.SetName("EXIT");
			buttons.Add(exitbtn);

			highlightbox = new RectangleShape(new Vector2f(1024, 200));
			highlightbox.OutlineColor = Color.White;
			highlightbox.OutlineThickness = 6;
			highlightbox.FillColor = new Color(0, 0, 0, 0);

			// Tops the shared list up by seven when three or fewer jobs remain, e.g. 2 jobs become
			// 9; with four or more, nothing is added.
			if (Globals.bountyjobs.Count <= 3)
			{
				for (int i = 0; i < 7; i++)
				{
					Globals.bountyjobs.Add(new BountyJob());
				}
			}

			// Sorted ascending by bounty, so the lowest-paying job is drawn first, at the top.
			Globals.bountyjobs.Sort((BountyJob job1, BountyJob job2) => job1.GetBounty.CompareTo(job2.GetBounty));
		}

		private void CheckClaimedBounties()
		{
			int claimedCounter = 0;
			string msgInsert = "You claim the bounty on\n";

			int claimedSpoils = 0;

			// Walks backwards because matching entries are removed with RemoveAt(i) inside the
			// loop.
			for (int i = Globals.player.GetActiveBounties.Count - 1; i >= 0; i--)
			{
				if (Globals.player.GetActiveBounties[i].GetReadyToBeClaimed)
				{
					claimedCounter++;
					msgInsert += string.Format("{0} ({1} DOLLARS)\n", Globals.player.GetActiveBounties[i].GetName, Globals.player.GetActiveBounties[i].GetBounty);

					claimedSpoils += Globals.player.GetActiveBounties[i].GetBounty;

					// Also drops the claimed job from the board list, so it is not offered again.
					Globals.bountyjobs.Remove(Globals.player.GetActiveBounties[i]);

					Globals.player.DoneBounties.Add(Globals.player.GetActiveBounties[i].GetName);
					Globals.player.GetActiveBounties.RemoveAt(i);
				}
			}

			if (claimedCounter > 0)
			{
				msgInsert += string.Format("\n\nTOTAL PAYMENT: {0} DOLLARS" , claimedSpoils);
				AudioManager.PlaySound("turntable");

				Popup popup = new Popup("BOUNTY CLAIMED", msgInsert);
				popup.doneEvent += OnClickBountyClaimed;
				popup.parameter0 = claimedSpoils;
				Screenmanager.AddScreen(popup);

				// The completion count rises now, but cash is added only when the popup's done
				// event fires, using the total stored in parameter0.
				Globals.player.BountiesCompleted += claimedCounter;
			}
		}

		private void OnClickBountyClaimed(object sender, EventArgs e)
		{
			Popup popup = (Popup)sender;

			Globals.player.cash += popup.parameter0;
			AudioManager.PlaySound("cashregister");
		}

		public override void UpdateInput(int elapsedTime)
		{
			if (!hasCheckedClaimedBounties)
			{
				CheckClaimedBounties();
				hasCheckedClaimedBounties = true;
			}

			for (int i = 0; i < buttons.Count; i++)
			{
				buttons[i].UpdateInput(elapsedTime);
			}

			if (InputManager.MouseWheelDown)
			{
				// Wheel steps move the list by 100 and key presses by 50; every row, the title and
				// the highlight are positioned relative to this offset.
				buttonOffset -= 100;
			}
			else if (InputManager.MouseWheelUp)
			{
				buttonOffset += 100;
			}

			if(InputManager.PressKey(Keyboard.Key.S) || InputManager.PressKey(Keyboard.Key.Down))
			{
				buttonOffset -= 50;
			}else if(InputManager.PressKey(Keyboard.Key.W) || InputManager.PressKey(Keyboard.Key.Up))
			{
				buttonOffset += 50;
			}

			// A click on the exit button or the messenger doesn't pick a job; otherwise the first
			// job reporting hover is chosen.
			if (InputManager.MouseLeftClick && !buttons[0].IsHovering && !Globals.player.GetMessenger.isHovering)
			{
				int hoveredIndex = -1;
				for (int i = 0; i < Globals.bountyjobs.Count; i++)
				{
					if (Globals.bountyjobs[i].GetHover)
					{
						hoveredIndex = i;
						break;
					}
				}

				if (hoveredIndex >= 0)
				{
					// The job is marked active before it is passed to the player.
					Globals.bountyjobs[hoveredIndex].SetActive();
					Globals.player.AddBountyjob(Globals.bountyjobs[hoveredIndex]);

					AudioManager.PlaySound("signature");
				}
			}

			base.UpdateInput(elapsedTime);
		}

		private void OnClickExit(object sender, EventArgs e)
		{
			ExitScreen();
		}

		public override void Draw2D(int elapsedTime)
		{
			title.Position = new Vector2f(90, 30 + buttonOffset);

			DrawManager.DrawFill(new Color(255, 160, 160), 1);
			DrawManager.Draw(title);

			int hover = -1;
			for (int i = 0; i < Globals.bountyjobs.Count; i++)
			{
				// Rows are 220 apart: job 2 with an offset of -100 is drawn at y = 110 + 440 - 100
				// = 450. Interaction is passed as enabled only while this screen is on top.
				Globals.bountyjobs[i].DrawInfo(new Vector2f(90, 110 + i * 220 + buttonOffset), Screenmanager.IsTopScreen(this));

				if (Globals.bountyjobs[i].GetHover)
				{
					hover = i;
				}
			}

			if(hover >= 0 && Screenmanager.IsTopScreen(this))
			{
				highlightbox.Position = Globals.bountyjobs[hover].bgPosition;
				// Thickness and rotation are re-randomised every frame, which makes the box
				// jitter.
				highlightbox.OutlineThickness = Helpers.RandInt(2, 8);
				highlightbox.Rotation = Helpers.RandFloat(-0.1f, 0.1f);
				DrawManager.Draw(highlightbox);
			}

			for (int i = 0; i < buttons.Count; i++)
			{
				buttons[i].Draw();
			}

			Globals.player.Draw2D(elapsedTime);
			base.Draw2D(elapsedTime);
		}

		
	
	}
}
