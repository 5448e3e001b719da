/*
 * Collects debug line segments and coloured dots in static lists that persist until the matching
 * Clear call. Initialize must run first, and Draw sends the accumulated lines to the screen
 * manager's window.
 */
using System.Drawing;
using SFML.Graphics;
using SFML.Window;
using SFML.Audio;
using Color = SFML.Graphics.Color;
using System.Collections.Generic;

namespace bounty1
{
    public static class DebugDraw
    {
        private static List<Vertex> lines;
        private static List<Vector2f> dots;
        private static List<Color> dotColors;

        public static void Initialize()
        {
            lines = new List<Vertex>();
            dots = new List<Vector2f>();
            dotColors = new List<Color>();
        }

        public static void ClearLines()
        {
            lines.Clear();
        }

        public static void ClearDots()
        {
            dots.Clear();
            dotColors.Clear();
        }

        public static void AddDot(Vector2f position, Color color)
        {
            dots.Add(position);
            dotColors.Add(color);
        }

        public static void AddLine(Vector2f start, Vector2f end, Color color)
        {
            // Two vertices per call; the Lines primitive pairs them into one segment.
            lines.Add(new Vertex(start, color));
            lines.Add(new Vertex(end, color));
        }

        public static void Draw()
        {
            if (lines != null)
            {
                Globals.screenManager.App.Draw(lines.ToArray(), PrimitiveType.Lines);
            }
        }


    }
}
