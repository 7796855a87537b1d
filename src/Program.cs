/*
 * Runs the engine and disposes it when Run returns, showing any exception that escapes in a
 * message box.
 */
using System;
using System.Windows.Forms;

namespace GlasshouseEngine
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main(string[] args)
        {
            StartGame();
        }

        private static void StartGame()
        {
            try
            {
                using (GlasshouseEngine game = new GlasshouseEngine())
                {
                    game.Run();
                }
            }
            catch (Exception e)
            {
                // The full exception text is shown; the using block has already disposed the game
                // by the time this runs.
                MessageBox.Show(e.ToString());
            }
        }
    }
}
