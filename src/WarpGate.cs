/*
 * Runs a warp gate on a repeating timer: closed for 30 seconds, then open for 10, with a looping
 * sound playing only while it is open. Update counts the timer down by elapsed milliseconds and
 * flips the state when it reaches zero. Draw3D shows the name, the state and the remaining seconds
 * above and inside a circle of the gate's size.
 */
using System;
using SFML;
using SFML.Graphics;
using SFML.Window;
using SFML.Audio;
using Color = SFML.Graphics.Color;

namespace bounty1
{
    public class WarpGate : Dockable
    {
        private const float WARP_OFFTIME = 1000f * 30f;
        private const float WARP_OPENTIME = 1000f * 10f;
        /// <summary>
        /// Times are in milliseconds; GetIsOpeningSoon is true during the last 2000 ms of the
        /// closed phase.
        /// </summary>
        private const int OPENING_SOON_TIME = 1000 * 2;

        private enum WarpState { closed = 0, open = 1 };
        private float warpTimer;
        private WarpState warpState;
        private Sound warpSound;

        public bool GetIsOpen
        {
            get
            {
                return warpState == WarpState.open;
            }
        }

        public bool GetIsOpeningSoon
        {
            get
            {
                return warpState == WarpState.closed && warpTimer < OPENING_SOON_TIME;
            }
        }


        public WarpGate()
        {
            // A new gate starts closed with the full 30-second countdown.
            warpTimer = WARP_OFFTIME;

            size = 192;

            // When no sound named warpgate comes back, an empty Sound is used instead, so later
            // Play and Stop calls need no null checks.
            warpSound = AudioManager.GetSound("warpgate") ?? new Sound();
            warpSound.Volume = (float)Globals.optionsData.soundVolume;
            warpSound.Loop = true;
          
        }

        public void StopSound()
        {
            if(warpSound.Status == SoundStatus.Playing)
            {
                warpSound.Stop();
            }
        }

        public void DoWarpEffect()
        {
            // Spawns 16 particles at the gate center, each given a random point up to 384 units
            // away on each axis.
            for (int i = 0; i < 16; i++)
            {
                ParticleManager.AddGenericParticle("npc",
                    Helpers.RandInt(500, 2000),
                      Color.White,
                      Color.White,
                     128,
                     1,
                     0f, 0f, position.X,
                     position.Y,
                     1f, position.X + Helpers.RandFloat(-384, 384), position.Y + Helpers.RandFloat(-384, 384), 1f);
            }
        }


        public override void Update(int elapsedTime)
        {
            warpTimer -= elapsedTime;

            if (warpState == WarpState.closed)
            {
                //opening
                if (warpTimer <= 0f)
                {
                    // The timer is reset to the full period and does not carry over any overshoot
                    // below zero; the closing branch does the same.
                    warpTimer = WARP_OPENTIME;
                    warpState = WarpState.open;
                    warpSound.Play();
                }
            }
            else if (warpState == WarpState.open)
            {
                //closing
                if (warpTimer <= 0f)
                {
                    warpTimer = WARP_OFFTIME;
                    warpState = WarpState.closed;
                    warpSound.Stop();
                }
            }

            base.Update(elapsedTime);
        }

        public override void Draw3D(int elapsedTime)
        {
            //gate status text
            String gateText;
            Color c;

            if(warpState == WarpState.open)
            {
                gateText = "(OPEN)";
                c = new Color(255, 224, 0);
            }
            else
            {
                gateText = "(CLOSED)";
                c = new Color(192, 192, 192);
            }

            // The name sits size + 64 above the center (256 with size 192), and the state text
            // sits size + 170 above it (362).
            DrawManager.batchManagerText.AddString("WARP GATE", c, 4, position.X, position.Y - (size + 64), 0, TextAlign.centerCenter);

            DrawManager.batchManagerText.AddString(gateText, c, 3.5f, position.X, position.Y - (size + 170), 0, TextAlign.centerCenter);
            
            DrawManager.DrawCircleBatch(position.X, position.Y, 0, size, 4, c);

            // Remaining time is shown in seconds with one decimal, so 12345 ms shows as 12.3.
            String timeLeftText = (warpTimer / 1000f).ToString("####0.0");
            
            DrawManager.batchManagerText.AddString(timeLeftText, c, 5, position.X, position.Y, 1, TextAlign.centerCenter);

            base.Draw3D(elapsedTime);
        }
    }
}
