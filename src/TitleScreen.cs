/*
 * Main menu screen: it builds heading texts, a credits block, a version label and four buttons
 * sized from the window, and slides three texts into place as the screen transitions on. Buttons,
 * credits and version appear only once that transition is complete. Button clicks start a new
 * game, open notes or options on top of this screen, or close the window.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
	public class TitleScreen: Screen
	{
		const string VERSION = "v1.1";
		
		Text title;
		Text author;
		Text teltavel;
		Text credits;
		Text versionText;
		List<MenuButton> buttons;

		public TitleScreen()
		{
			// Durations passed to the base Screen for transitioning on and off.
			transitionOnTime = 600;
			transitionOffTime = 500;
			
			PositionMenuItems();
		}

		/// <summary>
		/// Recreates all texts and the button list from scratch on each call, reading the current
		/// window size.
		/// </summary>
		public override void PositionMenuItems()
		{
			teltavel = new Text("TELTAVEL GAMES PRESENTS", TextManager.GetFont(Fonts.thin), 24);
			teltavel.Color = Color.White;
			teltavel.Position = new Vector2f(200, 268);
			
			title = new Text("Expat", TextManager.GetFont(Fonts.Default), 256);
			title.Color = Color.White;
			title.Position = new Vector2f(50, 200);
			
			author = new Text("by valletra jalrito       blendogames.com", TextManager.GetFont(Fonts.Default), 32);
			author.Color = Color.White;
			author.Position = new Vector2f(70, 470);
			
			string scredits = "Credits\n\n";
			scredits += "Music\n";
			scredits += "Jaytresh (Ramones - Blitzkrieg Bop).mp3\nhttps://archive.org/details/coucou027_70s\n\n";
			scredits += "NEW ORDER - Blue Monday (Octabitron_ Chiptune_Cover).ogg\nhttps://archive.org/details/coucou025\n\n";
			scredits += "Irene Grabherr (Gameboy Music Club) - Girls and Boys by Blur.mp3\nhttps://archive.org/details/MicromusicCoucou021-90sChiptuneCoversCompilation\n\n";
			scredits += "MariachiElMojado_vbr_mp3\nhttps://archive.org/details/MariachiElMojado\n\n";
			scredits += "Miao Xiaozheng - Bai Du Shao - Pipa (2013)\nhttps://archive.org/details/MiaoXiaozheng-BaiDuShao-Pipa2013\n\n";

			scredits += "Audio\nsoundsnap.com\n\nLibraries\nSFML (sfml-dev.org)";
			
			credits = new Text(scredits, TextManager.GetFont(Fonts.bold), 15);
			// The credits are anchored 570 pixels left of the window's right edge.
			credits.Position = new Vector2f((int)Globals.screenManager.App.Size.X - 570, 170);
			
			versionText = new Text(VERSION, TextManager.GetFont(Fonts.Default), 18);
			versionText.Position = new Vector2f(10, 5);
			versionText.Color = new Color(224, 160, 0);
			
			buttons = new List<MenuButton>();
			
			// Buttons are centred horizontally and stacked 50 pixels apart up from the bottom,
			// widest first: in a 720-pixel-tall window their Y values are 520, 570, 620 and 670.
			MenuButton b0 = new MenuButton((int)Globals.screenManager.App.Size.X/2, (int)Globals.screenManager.App.Size.Y - 200, 600, 45, OnClickStart);
			b0.SetName("GODSPEED SPACE BOUNTY HUNTER");
			buttons.Add(b0);
			
			MenuButton b1 = new MenuButton((int)Globals.screenManager.App.Size.X/2, (int)Globals.screenManager.App.Size.Y - 150, 450, 45, OnClickNotes);
			b1.SetName("NOTES");
			buttons.Add(b1);
			
			MenuButton b2 = new MenuButton((int)Globals.screenManager.App.Size.X/2, (int)Globals.screenManager.App.Size.Y - 100, 300, 45, OnClickOptions);
			b2.SetName("OPTIONS");
			buttons.Add(b2);
			
			MenuButton b3 = new MenuButton((int)Globals.screenManager.App.Size.X/2, (int)Globals.screenManager.App.Size.Y - 50, 100, 45, OnClickExit);
			b3.SetName("EXIT");
			buttons.Add(b3);
			
		
			base.PositionMenuItems();
		}
		
		public override void Initialize()
		{
			AudioManager.PlaySound("turntabletiny");
			base.Initialize();
		}
		
		void OnClickNotes(object sender, EventArgs e)
		{
			AudioManager.PlaySound("warble");
			// Notes and options are pushed on top without exiting this screen.
			Screenmanager.AddScreen(new NotesScreen());
		}
		
		void OnClickStart(object sender, EventArgs e)
		{
			AudioManager.PlaySound("turntable");
			
			// Unlike notes and options, the title exits before the game screen is pushed;
			// constructing Universescape sets up the shared globals for a new game.
			ExitScreen();
			Screenmanager.AddScreen(new Universescape());
		}
		
		void OnClickOptions(object sender, EventArgs e)
		{
			Screenmanager.AddScreen(new OptionsScreen());
		}
		
		void OnClickExit(object sender, EventArgs e)
		{
			Screenmanager.App.Close();
		}
		
		
		public override void Update(int elapsedTime)
		{
			base.Update(elapsedTime);
		}

		public override void UpdateInput(int elapsedTime)
		{
			for (int i = 0; i < buttons.Count; i++)
			{
				buttons[i].UpdateInput(elapsedTime);
			}
		}
		
		public override void Draw2D(int elapsedTime)
		{
			// Positions set in PositionMenuItems for these three texts are overwritten every frame
			// by PopLerp driven by Transition, so their layout is actually decided here.
			teltavel.Position = new Vector2f(Helpers.PopLerp(-200, 230, 200, Transition), 168);
			title.Position = new Vector2f(50, Helpers.PopLerp(600, 50, 100, Transition));
			author.Position = new Vector2f(Helpers.PopLerp(400, 40, 70, Transition), 370);

			
			DrawManager.Draw(title);
			DrawManager.Draw(author);
			DrawManager.Draw(teltavel);
			
			// Buttons, credits and version are drawn only once the screen is fully transitioned
			// on.
			if (Transition >= 1)
			{
				for (int i = 0; i < buttons.Count; i++)
				{
					buttons[i].Draw();
				}
				
				DrawManager.Draw(credits);
				DrawManager.Draw(versionText);
			}
		}
	}
}
