/*
 * Runs the game from the console, treating each input line as one command until the session ends
 * or input closes.
 */
using System;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            CollapsingWriter output = new CollapsingWriter(Console.Out);
            GameSession game = new GameSession(output);
            // BEAR_RUNNER_NETWORK=off plays with the internet connection down.
            TabTale.NetworkCheck.InternetAvailable = Environment.GetEnvironmentVariable("BEAR_RUNNER_NETWORK") != "off";
            game.Start();
            output.WriteLine(GameSession.Help);

            string line;
            while (!game.Ended && (line = Console.ReadLine()) != null)
            {
                game.Execute(line);
                // Flushed after every command so its output appears before the next line is read.
                output.Flush();
            }
        }
    }
}
