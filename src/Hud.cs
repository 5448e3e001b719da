/*
 * Draws the top status bar (cash, fuel, time, date, location and health), the phone button with
 * its ringing animation, a centred temporary info message, and columns of injury and ship-damage
 * labels. Update advances the shared game clock. At each day rollover it charges late fees for
 * expired active bounties and messages the player about them. The injury and damage label arrays
 * stay null until UpdateHealth or UpdateShipStatus builds them, and Draw skips them until then.
 * Fuel, cash, time and date strings are refreshed from globals on each Draw.
 */
using System;
using SFML.Window;
using SFML.Audio;
using SFML.Graphics;

namespace bounty1
{
	public class Hud
	{
		private const int INFOTEXT_TIME = 1200;
		private Text fuelText;
		private Text cashText;
		private Text dateText;
		private Text timeText;
		private Text planetText;
		private RectangleShape blackbar;

		/// <summary>
		/// Elapsed time that must pass for each step of Globals.time.
		/// </summary>
		private const int			DEFAULTTIMERATE = 1000;
		private int					timeCounter;

		private MenuButton			phoneButton;
		private RectangleShape		phoneIcon;
		private Sound				ringtone;
		private bool				ringing;
		private CircleShape			phoneringCircle;
		private const int			CIRCLE_MAXTIME = 400;
		/// <summary>
		/// Counts down from CIRCLE_MAXTIME and restarts, driving one cycle of the ring circle's
		/// size animation each time.
		/// </summary>
		private int					circleTimer;

		private Text				infoText;
		private int					infoTimer;

		private RectangleShape[]	shipDmgRectangles;
		private Text[]				shipDmgText;

		private RectangleShape[]	injuryRectangles;
		private Text[]				injuryText;
		/// <summary>
		/// Indexed by the Player.HealthState value cast to int, so the five labels must stay in the
		/// enum's order.
		/// </summary>
		private string[]			healthStates = { "GOOD", "INJURED", "CRITICAL", "DEATH IMMINENT", "DEAD" };
		private Text				healthStateText;

		/// <summary>
		/// Right-aligned near the health label; it is drawn only while the player's health state is
		/// deathImminent.
		/// </summary>
		private Text				imminentDeathText;

		public Hud()
		{
			blackbar = new RectangleShape(new Vector2f(Globals.screenManager.App.Size.X, 32));
			blackbar.FillColor = new Color(0, 0, 0, 96);

			cashText = new Text(string.Empty, TextManager.GetFont(Fonts.Default), 20);
			cashText.Position = new Vector2f(30, 3);

			fuelText = new Text(string.Empty, TextManager.GetFont(Fonts.Default), 20);
			fuelText.Position = new Vector2f(200, 3);

			timeText = new Text(string.Empty, TextManager.GetFont(Fonts.Default), 20);
			timeText.Position = new Vector2f(400, 3);

			dateText = new Text(string.Empty, TextManager.GetFont(Fonts.Default), 20);
			dateText.Position = new Vector2f(520, 3);

			planetText = new Text(string.Empty, TextManager.GetFont(Fonts.Default), 20);
			planetText.Position = new Vector2f(670, 3);

			healthStateText = new Text("HEALTH: " + healthStates[0], TextManager.GetFont(Fonts.Default), 20);
			healthStateText.Position = new Vector2f(Globals.screenManager.App.Size.X - 260, 3);

			imminentDeathText = new Text(string.Empty, TextManager.GetFont(Fonts.bold), 20);
			imminentDeathText.Position = new Vector2f(Globals.screenManager.App.Size.X - 270, 12);
			imminentDeathText.Color = new Color(255, 128, 128);

			phoneButton = new MenuButton(50, (int)Globals.screenManager.App.Size.Y - 50, 70, 70, OnClickPhone);

			phoneIcon = new RectangleShape(new Vector2f(64, 64));
			phoneIcon.Position = new Vector2f(phoneButton.PositionX, phoneButton.PositionY);
			phoneIcon.Texture = DrawManager.GetImage("sheet01");
			phoneIcon.TextureRect = DrawManager.GetSpriteTextureRect("phone");
			phoneIcon.Origin = new Vector2f(32, 32);

			ringtone = AudioManager.GetSound("ringtone");
			// The ringtone may be null; each later use of it checks for null first.
			if (ringtone != null)
			{
				ringtone.Loop = true;
				ringtone.Volume = Globals.optionsData.soundVolume;
			}

			phoneringCircle = new CircleShape();
			phoneringCircle.OutlineColor = Color.White;
			phoneringCircle.OutlineThickness = 4;
			phoneringCircle.Position = phoneIcon.Position;
			phoneringCircle.FillColor = new Color(0, 0, 0, 0);

			infoTimer = 0;

			infoText = new Text(string.Empty, TextManager.GetFont(Fonts.thin), 96);
			infoText.Style = Text.Styles.Italic;
			infoText.Color = Color.White;
		}

		/// <summary>
		/// Rebuilds the labels from scratch on every call. Each sits in a row 190 wide, with rows
		/// 30 apart starting at y = 40, in a column ending 330 pixels from the right edge.
		/// </summary>
		public void UpdateShipStatus(ShipDamage[] damages)
		{
			int len = damages.Length;

			shipDmgRectangles = new RectangleShape[len];
			shipDmgText = new Text[len];

			for(int i = 0; i < len; i++)
			{
				shipDmgRectangles[i] = new RectangleShape(new Vector2f(190, 26));
				shipDmgRectangles[i].FillColor = new Color(0, 0, 0, 128);
				shipDmgRectangles[i].Position = new Vector2f(Globals.screenManager.App.Size.X - 190 - 330, 40 + (i * 30));

				shipDmgText[i] = new Text(damages[i].GetName, TextManager.GetFont(Fonts.Default), 20);
				shipDmgText[i].Position = shipDmgRectangles[i].Position;
			}
		}

		public void UpdateHealth(string[] injuries, Player.HealthState healthStateIndex)
		{
			int len = injuries.Length;

			injuryRectangles = new RectangleShape[len];
			injuryText = new Text[len];

			for(int i = 0; i < len; i++)
			{
				injuryRectangles[i] = new RectangleShape(new Vector2f(250, 26));
				// Every row turns translucent red while death is imminent or the player is dead;
				// otherwise rows stay translucent black.
				if (healthStateIndex == Player.HealthState.deathImminent || healthStateIndex == Player.HealthState.dead)
				{
					injuryRectangles[i].FillColor = new Color(255, 0, 0, 128);
				}
				else
				{
					injuryRectangles[i].FillColor = new Color(0, 0, 0, 128);
				}
				// This column ends 10 pixels from the right screen edge, to the right of the
				// ship-damage column.
				injuryRectangles[i].Position = new Vector2f(Globals.screenManager.App.Size.X - 250 - 10, 40 + (i * 30));

				injuryText[i] = new Text(injuries[i], TextManager.GetFont(Fonts.Default), 20);
				injuryText[i].Position = injuryRectangles[i].Position;
			}

			healthStateText.DisplayedString = string.Format("HEALTH: {0}", healthStates[(int)healthStateIndex]);
		}

		public void SetInfoText(string txt)
		{
			SetInfoText(txt, INFOTEXT_TIME);
		}

		public void SetInfoText(string txt, int time)
		{
			infoText.DisplayedString = txt;
			// Centring the origin lets Draw place the middle of the text at the screen centre.
			infoText.Origin = new Vector2f(infoText.GetLocalBounds().Width / 2.0f, infoText.GetLocalBounds().Height / 2.0f);

			infoTimer = time;
		}

		public void StartPhoneRing()
		{
			// Skips Play when the tone is already playing, so repeated calls don't restart it.
			if (ringtone != null && ringtone.Status != SoundStatus.Playing)
			{
				ringtone.Play();
			}

			ringing = true;
		}

		private void OnClickPhone(object sender, EventArgs e)
		{
			if (ringtone != null)
			{
				ringtone.Stop();
			}

			ringing = false;

			// When AnswerCalls returns true, the phone screen is not opened.
			if (Globals.player.GetMessenger.AnswerCalls())
			{
				// if has unread conversations, play message and return
				return;
			}

			AudioManager.PlaySound("whoosh");
			Globals.screenManager.AddScreen(new PhoneScreen());
		}

		public void Update(int elapsedTime)
		{
			// Each time the counter runs out, the clock advances one step and the counter refills
			// to DEFAULTTIMERATE.
			timeCounter -= elapsedTime;

			if (timeCounter <= 0)
			{
				timeCounter = DEFAULTTIMERATE;

				Globals.time++;
				// At 1440 the clock wraps to 0 and the date advances, which triggers the expiry
				// check.
				if (Globals.time >= 1440)
				{
					Globals.time = 0;
					Globals.date++;

					int expiredCounter = 0;
					// Reverse order because expired bounties are removed in place. Expiry is
					// strict: a bounty whose expiration equals the new date is kept and expires at
					// the next rollover.
					for (int i = Globals.player.GetActiveBounties.Count - 1; i >= 0; i--)
					{
						if (Globals.player.GetActiveBounties[i].GetExpiration < Globals.date)
						{
							expiredCounter++;
							string messageText = string.Format("Expired bounty: {0}. Penalty: {1} dollars.\n", Globals.player.GetActiveBounties[i].GetName, Globals.player.GetActiveBounties[i].GetLatefee);
							Globals.player.GetMessenger.AddTextMessage("BOUNTY STATION", messageText, null, 0f);

							// The late fee comes straight off the player's cash.
							Globals.player.cash -= Globals.player.GetActiveBounties[i].GetLatefee;

							Globals.player.GetActiveBounties.RemoveAt(i);
						}
					}

					if (expiredCounter > 0)
					{
						AudioManager.PlaySound("warble");
						AudioManager.PlaySound("cashregister");
					}
				}
			}

			// The button takes no input while a PhoneScreen is anywhere in the screen stack.
			if (!Globals.screenManager.GetScreenInStack("PhoneScreen"))
			{
				phoneButton.UpdateInput(elapsedTime);
			}

			if (ringing)
			{
				circleTimer -= elapsedTime;
				if (circleTimer <= 0)
				{
					circleTimer = CIRCLE_MAXTIME;
				}
				// t falls from 1 toward 0 across each cycle; at circleTimer 100, t = 0.25. Radius
				// and outline thickness are interpolated from it.
				float t = (float)circleTimer / (float)CIRCLE_MAXTIME;

				float radius = Helpers.Lerp(4, 256, t);
				phoneringCircle.Radius = radius;
				// Setting the origin to the radius centres the circle on its position.
				phoneringCircle.Origin = new Vector2f(radius, radius);
				phoneringCircle.OutlineThickness = Helpers.Lerp(2, 16, t);

				phoneringCircle.SetPointCount(12);

				phoneringCircle.Position = new Vector2f(phoneIcon.Position.X + Helpers.Pulse(32, 12), phoneIcon.Position.Y + Helpers.Pulse(32, 16));
			}

			if (Globals.screenManager.GetScreenInStack("Planetscape"))
			{
				// A location name is shown only on a planet when the player's tile is valid;
				// off-planet a fixed label is shown.
				if (PathFinder.IsValid(Globals.player.GetTile))
				{
					planetText.DisplayedString = Globals.player.GetCurrentPlanet.GetTiles[Globals.player.GetTile.X, Globals.player.GetTile.Y].GetName;
				}
				else
				{
					planetText.DisplayedString = string.Empty;
				}
			}
			else
			{
				planetText.DisplayedString = "DEEP SPACE";
			}

			if (infoTimer > 0)
			{
				// Once this reaches zero or below, Draw stops showing the info text.
				infoTimer -= elapsedTime;
			}
		}

		public void Draw()
		{
			fuelText.DisplayedString = string.Format("FUEL {0}", Globals.ship.fuelAmount);
			cashText.DisplayedString = string.Format("${0}", Globals.player.cash);
			timeText.DisplayedString = Helpers.ParseTime(Globals.time);
			dateText.DisplayedString = Helpers.ParseDate(Globals.date, Globals.DEFAULTYEAR);

			DrawManager.Draw(blackbar);
			DrawManager.Draw(fuelText);
			DrawManager.Draw(cashText);
			DrawManager.Draw(dateText);
			DrawManager.Draw(timeText);
			DrawManager.Draw(planetText);

			// The circle is drawn before the button and icon, so it sits beneath them.
			if (ringing)
			{
				DrawManager.Draw(phoneringCircle);
			}

			phoneButton.Draw();
			if (ringing)
			{
				// The x and y scales use the same pulse with opposite signs, so the icon squashes
				// on one axis as it stretches on the other.
				phoneIcon.Scale = new Vector2f(1.1f + Helpers.Pulse(0.3f, 16), 1.1f - Helpers.Pulse(0.3f, 16));
				phoneIcon.Rotation = Helpers.Pulse(20, 24);
			}
			else
			{
				phoneIcon.Scale = new Vector2f(1, 1);
				phoneIcon.Rotation = 0;
			}
			DrawManager.Draw(phoneIcon);

			if (infoTimer > 0)
			{
				infoText.Position = new Vector2f(Globals.screenManager.App.Size.X / 2, Globals.screenManager.App.Size.Y / 2);
				// A random offset and rotation each frame shake the message around the centre.
				infoText.Position += new Vector2f(Helpers.RandInt(-4, 4), Helpers.RandInt(-8, 8));
				infoText.Rotation = Helpers.RandFloat(-1, 1);

				DrawManager.Draw(infoText);
			}

			if (injuryRectangles != null)
			{
				for (int i = 0; i < injuryRectangles.Length; i++)
				{
					DrawManager.Draw(injuryRectangles[i]);
					DrawManager.Draw(injuryText[i]);
				}
			}

			if (shipDmgRectangles != null)
			{
				for (int i = 0; i < shipDmgRectangles.Length; i++)
				{
					DrawManager.Draw(shipDmgRectangles[i]);
					DrawManager.Draw(shipDmgText[i]);
				}
			}

			DrawManager.Draw(healthStateText);

			if (Globals.player.GetHealthState == Player.HealthState.deathImminent)
			{
				// One colour, pulsing between light and dark red, is shared by the countdown text
				// and the health label; outside this state the label goes back to white.
				Color color = Helpers.Lerp(new Color(255, 128, 128), new Color(128, 0, 0), 0.5f + Helpers.Pulse(0.5f, 16));

				imminentDeathText.DisplayedString = Globals.player.GetImminentDeathTimer;
				imminentDeathText.Color = color;
				imminentDeathText.CharacterSize = (uint)(20 + Helpers.Pulse(4, 4));
				// An origin at the full text width right-aligns the countdown on its position.
				imminentDeathText.Origin = new Vector2f(imminentDeathText.GetLocalBounds().Width, imminentDeathText.GetLocalBounds().Height / 2.0f);
				DrawManager.Draw(imminentDeathText);

				healthStateText.Color = color;
			}
			else
			{
				healthStateText.Color = Color.White;
			}
		}
	}
}
