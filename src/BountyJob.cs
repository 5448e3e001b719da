/*
 * Rolls one random bounty target with body stats, a deadline, a payment and a late fee, then
 * builds the SFML shapes and texts that show it as a 1024x200 card. The constructor fixes every
 * value once, and DrawInfo repositions and draws the card each call at a caller-given offset,
 * recording hover state that callers read through GetHover. ActivateBounty spawns the NPC_Bounty
 * in the world, while SetActive only makes the signed-contract label appear. The
 * ready-to-be-claimed flag is only stored here and set from outside.
 */
using System;
using System.Linq;
using SFML.Graphics;
using SFML.Window;


namespace bounty1
{
    public class BountyJob
    {
        #region Fields

        /// <summary>
        /// JOBDAYS_MIN and JOBDAYS_MAX bound the range the rolled day count is normalized over to
        /// get the difficulty scale.
        /// </summary>
        private const int JOBDAYS_MAX = 4;
        private const int JOBDAYS_MIN = 0;

        private const int PAYMENT_MAX = 6000;
        private const int PAYMENT_MIN = 500;
        private const int PAYMENT_VAR = 300;
        private const int LATEFEE_MIN = 100;
        private const int LATEFEE_VAR = 200;

        string name = "";

        int weight = 0; // in pounds
        string height = ""; // in feet, inches format 5'10"

        int age = 0;

        int bounty = 0;
        int expirationDate = 0; // the day in which the job expires (you fail if you don't finish by then)
        int latefee = 0;

        private RectangleShape bg;
        private RectangleShape sprite;
        private Text infoText;
        private Text labelText;
        private Text wantedText;
        private Text nameText;
        private Text activeBountyText;

        bool isHover = false;
        public bool IsOnTheRun = false;
        bool active = false;
        #endregion

        public string GetName { get { return name; } }
        public int GetBounty { get { return bounty; } }
        public int GetExpiration { get { return expirationDate; } }
        public int GetLatefee { get { return latefee; } }
        public bool GetHover { get { return isHover; } }
        public Vector2f bgPosition { get { return bg.Position; } }

        Associate[] associates = null;

        public Associate[] GetAssociates { get { return associates; } }

        NPC_Bounty npcBounty = null;

        #region Object
        public NPC_Bounty GetNPCBounty { get { return npcBounty; } }

        bool readyToBeClaimed = false;
        public bool GetReadyToBeClaimed { get { return readyToBeClaimed; } }

        public BountyJob()
        {
            name = Globals.nameGenerator.GeneratePersonName();
            weight = Helpers.RandInt(100, 400);
            height = string.Format("{0}'{1}\"", Helpers.RandInt(4, 7), Helpers.RandInt(1, 12));
            age = Helpers.RandInt(18, 60);

            // set up expiration time
            int days = Helpers.RandInt(0, 5);
            // The deadline is an absolute game day, counted from the current Globals.date.
            expirationDate = Globals.date + days; // in game days

            // get a normalized value for multiple purposes
            float difficultyScale = Helpers.GetNormalizedValue(JOBDAYS_MIN, JOBDAYS_MAX, days);
            // Inverting the normalized value makes shorter deadlines score higher, so a normalized
            // 0.25 becomes a difficulty of 0.75.
            difficultyScale = 1 - difficultyScale;
            this.difficultyScale = difficultyScale;

            // set up bounty value
            bounty = (int)Helpers.Lerp(PAYMENT_MIN, PAYMENT_MAX, difficultyScale);
            bounty += Helpers.RandInt(-PAYMENT_VAR, PAYMENT_VAR);
            bounty = Helpers.RoundToHundreds(bounty);
            // The clamp runs last, so a negative random shift followed by rounding can never leave
            // the payment below PAYMENT_MIN.
            bounty = Math.Max(bounty, PAYMENT_MIN);

            // set up late fee
            latefee = (int)(bounty / Helpers.Lerp(5, 2, difficultyScale));
            latefee += Helpers.RandInt(-LATEFEE_VAR, LATEFEE_VAR);
            latefee = Helpers.RoundToHundreds(latefee);
            latefee = Math.Max(latefee, LATEFEE_MIN);

            // set up portrait
            string[] spriteNames = {"portrait00", "portrait01", "portrait02", "portrait03", "portrait04", "portrait05", "portrait06", "portrait07", "portrait08", "portrait09", "portrait10", "portrait11"};
            // The same random index picks one of the listed portrait names, which selects a
            // sub-rectangle of the sheet01 texture.
            string spriteName = spriteNames[Helpers.RandInt(0, spriteNames.Length)];

            sprite = new RectangleShape(new Vector2f(200, 200));
            sprite.Texture = DrawManager.GetImage("sheet01");
            sprite.TextureRect = DrawManager.GetSpriteTextureRect(spriteName);

            // set up bg
            bg = new RectangleShape(new Vector2f(1024, 200));
            bg.FillColor = new Color(224, 96, 96);

            // set up text
            nameText = new Text(name, TextManager.GetFont(Fonts.thin), 48);
            labelText = new Text(string.Empty, TextManager.GetFont(Fonts.bold), 18);
            // The label lines match the value lines in infoText one for one, so the two texts must
            // keep the same order and count.
            labelText.DisplayedString = "BOUNTY:\nHEIGHT:\nWEIGHT:\nAGE:\nBOUNTY EXPIRES:\nFAIL PENALTY:";

            infoText = new Text(string.Empty, TextManager.GetFont(Fonts.Default), 18);
            infoText.DisplayedString = string.Format("{0} DOLLARS\n{1}\n{2}\n{3}\n{4} 11:59 PM\n{5} DOLLARS", bounty, height, weight, age, Helpers.ParseDate(expirationDate, Globals.DEFAULTYEAR), latefee);

            wantedText = new Text("WANTED ALIVE", TextManager.GetFont(Fonts.Default), 26);
            wantedText.Rotation = -90;
            activeBountyText = new Text("BOUNTY CONTRACT\nSIGNED", TextManager.GetFont(Fonts.bold), 40);


            // create associates
            int associateCount = Helpers.RandInt(1, 4);
            // The clamp guarantees at least one associate, whatever value the roll returns.
            associateCount = Math.Max(associateCount, 1);

            associates = new Associate[associateCount];
            for (int i = 0; i < associateCount; i++)
            {
                // Each associate is handed this job after every other field above is already set,
                // so the values it can read through the reference are complete.
                associates[i] = new Associate(this); // constructs the associate automatically at random
            }
        }
        #endregion

        /// <summary>
        /// Declared after the constructor but assigned inside it; field initializers run before the
        /// constructor body, so the value stored there is kept.
        /// </summary>
        private float difficultyScale = 0;
        public float GetDifficultyScale { get { return difficultyScale; } }

        public void SetReadyToBeClaimed(bool value)
        {
            readyToBeClaimed = value;
        }

        public void ActivateBounty()
        {
            npcBounty = new NPC_Bounty(this); // get created in the world
        }

        public void SetActive()
        {
            active = true;
        }

        public void DrawInfo(Vector2f offset, bool isTop)
        {
            // Every element is placed relative to the offset on each call, so the card can move
            // between frames without any other state changing.
            bg.Position = offset;

            sprite.Position = offset + new Vector2f(60, 0);

            // With the -90 rotation, the text runs upward along the card's left edge, starting
            // near its bottom.
            wantedText.Position = offset + new Vector2f(10, 190);
            infoText.Position = offset + new Vector2f(430, 60);
            labelText.Position = offset + new Vector2f(270, 60);
            nameText.Position = offset + new Vector2f(270, 0);

            activeBountyText.Position = offset + new Vector2f(630, 90);

            // check for hover
            if (InputManager.MousePosX > bg.Position.X &&
                InputManager.MousePosY > bg.Position.Y &&
                InputManager.MousePosX < bg.Position.X + bg.Size.X &&
                InputManager.MousePosY < bg.Position.Y + bg.Size.Y &&
                isTop == true) // need to not be overlapped by another dialog
            {
                // The inequalities are strict, so the card's edge pixels do not count as hover;
                // isTop stops a card covered by another dialog from highlighting.
                isHover = true;
                bg.FillColor = new Color(224, 144, 144);
            }
            else
            {
                isHover = false;
                // The fill colour is reset every call, so the highlight disappears on the first
                // frame the mouse leaves.
                bg.FillColor = new Color(224, 96, 96);
            }


            // The background is drawn first so the portrait and texts appear on top of it.
            DrawManager.Draw(bg);
            DrawManager.Draw(sprite);
            DrawManager.Draw(infoText);
            DrawManager.Draw(wantedText);
            DrawManager.Draw(labelText);
            DrawManager.Draw(nameText);
            if (active)
            {
                DrawManager.Draw(activeBountyText);
            }
        }
    }
}
