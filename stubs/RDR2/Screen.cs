// Stand-in for the game's script library: what the script shows on screen.
using System.Collections.Generic;

namespace RDR2.UI
{
    public static class Screen
    {
        /// <summary>
        /// Every subtitle shown, in order.
        /// </summary>
        public static List<string> Subtitles { get; } = new List<string>();

        public static void PrintSubtitle(string text)
        {
            Subtitles.Add(text);
            Game.Report("subtitle: " + text);
        }
    }

    public class TextElement
    {
    }
}
