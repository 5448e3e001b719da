/*
 * Shows a static full-screen page of designer notes, with a title, a word-wrapped body and a
 * single DONE button that closes the screen. All text and layout are built once in the constructor
 * from the window size at that moment, so a later resize does not rewrap the text or move the
 * button. UpdateInput forwards input only to the button. Draw2D paints a solid blue background,
 * then the two texts, then the button on top.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SFML.Graphics;
using SFML.Window;
using SFML.Audio;
using Color = SFML.Graphics.Color;

namespace bounty1
{
	public class NotesScreen : Screen
	{
		private MenuButton exitbutton;
		private Text notesText, title;
		
		public NotesScreen()
		{
			title = new Text("Expat notes", TextManager.GetFont(Fonts.thin), 64);
			title.Color = Color.White;
			title.Position = new Vector2f(30, 5);
			
			// The same size feeds both the Text and StringWrap, so the wrapping measurement
			// matches what is drawn. The string the Text is created with is replaced by the
			// wrapped notes below.
			uint fontsize = 19;
			notesText = new Text("hell popping baboos", TextManager.GetFont(Fonts.Default), fontsize);
			notesText.Color = Color.White;
			notesText.Position = new Vector2f(30, 100);
			
			string t = string.Empty;
			t += "Expat is a game about space bounty hunters. It was made for the Space Cowboy Game Jam, May 24-June 8, 2014.";
			t += "\n\nFRIENDS\nWhen I start a project I usually start with a vignette, a little moment I want to see happen. For Expat it was having a grizzled space bounty hunter line up a sniper shot, and then be interrupted by a call from mom.\n\nThis ended up manifesting itself in bounty hunter friends. When capturing nastier bounty targets, you'll need the help of your friends. The flipside of that is your friends will need you as well. Game worlds usually revolve around the player, and I wanted to see how it'd look flipped backwards.";
			t += "\n\nSHIPS\nThe spaceship combat plays with a couple things. Your ship has directional armor, meaning any bullet that hits the front of your ship is deflected, inflicting zero damage. Secondly, the health system plays with the idea of subsystem damage. These damages stack upon one another, meaning a petty gas leak can become a fun fuel firehose. This is something I intended to try in Flotilla, and finally got around to it in Expat.";
			t += "\n\nJOB\nSomething I wanted to explore was the unglamorous side of the job. Calling up last known associates. Doing research. Doing legwork. Staking out in a car, eating donuts and bad take-out. No explosions, no heads bursting open, no conveyor belt of heroics.\n\nSomething I intended to explore was waiting for phone calls. I love the idea of having this armed and deadly space bounty hunter hovering over a phone desperately waiting for so-and-so to call back. Ultimately I couldn't make this work well, so the phone call wait was shortened to an inconsequential few seconds.";
			t += "\n\nDana Whitfield\nJune 2, 2014";
			
			// Wrapping to the window width minus 200 leaves a margin after the 30-pixel left edge.
			// For an 800-pixel window, the line limit is 600 pixels.
			notesText.DisplayedString = TextManager.StringWrap(t, (int)Globals.screenManager.App.Size.X - 200, Fonts.Default, (float)fontsize);
			
			exitbutton = new MenuButton((int)Globals.screenManager.App.Size.X - 120, (int)Globals.screenManager.App.Size.Y - 50, 200, 50, OnClickExit);
			exitbutton.SetName("DONE");
		}
		
		private void OnClickExit(object sender, EventArgs e)
		{
			ExitScreen();
		}
		
		public override void UpdateInput(int elapsedTime)
		{
			exitbutton.UpdateInput(elapsedTime);
		}
		
		public override void Draw2D(int elapsedTime)
		{
			// The fill comes first so it covers the previous frame, and everything drawn after it
			// sits on the blue background.
			DrawManager.DrawFill(new Color(0, 128, 224), 1.0f);
			
			DrawManager.Draw(title);
			DrawManager.Draw(notesText);
			
			exitbutton.Draw();
		}
	}
}
