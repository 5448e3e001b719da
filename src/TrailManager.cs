/*
 * Builds a ship's exhaust trail from timed samples of the booster position. Every 150 ms, while
 * thrusting, `Update` stores a segment from the previous sample to the current one. It then ages
 * all segments and drops expired ones.
 */
using SFML.Graphics;
using SFML.Window;
using System.Collections.Generic;


namespace bounty1
{
    public class TrailManager
    {
        /// <summary>
        /// Sample interval in milliseconds.
        /// </summary>
        const int TRAILRATE = 150;
        int LIFETIME = 3000;
        int height;
        List<ShipTrail> trails;
        float timer;

        Vector2f lastBoosterPosition;
        Vector2f currentBoosterPosition;

        bool isOn;

        Color color = Color.Green;

        public TrailManager()
        {
            trails = new List<ShipTrail>();
        }

        public void SetLifetime(int value)
        {
            LIFETIME = value;
        }

        public void SetHeight(int value)
        {
            height = value;
        }

        public void SetColor(Color _color)
        {
            color = _color;
        }

        public void Clear()
        {
            trails.Clear();
        }

        public void Update(int elapsedTime, Vector2f boosterPosition, bool isThrusting)
        {
            currentBoosterPosition = boosterPosition;
            isOn = isThrusting;

            timer = Helpers.Transition(elapsedTime, timer, (float)TRAILRATE);
            if (timer >= 1)
            {
                timer = 0;
                if (isOn) trails.Add(new ShipTrail(boosterPosition, lastBoosterPosition, height, LIFETIME));
                // Updated even when not thrusting, so a segment never spans the gap back to where
                // thrust last stopped.
                lastBoosterPosition = boosterPosition;
            }

            for (int i = 0; i < trails.Count; i++)
            {
                trails[i].Update(elapsedTime);
            }

            // Runs backwards so removing an entry doesn't skip the next one.
            for (int i = trails.Count - 1; i >= 0; i--)
            {
                if (trails[i].ShouldDelete) trails.RemoveAt(i);
            }
        }

        public void Draw3D()
        {
            // While thrusting, the unfinished piece from the last sample to the booster is drawn
            // live, blending from white to the trail colour.
            if (isOn) DrawManager.batchManagerLines.AddLine(currentBoosterPosition.X, currentBoosterPosition.Y, height, lastBoosterPosition.X, lastBoosterPosition.Y, height, Color.White, color);

            for (int i = 0; i < trails.Count; i++)
            {
                trails[i].Draw3D(color);               
            }
        }
    }
}
