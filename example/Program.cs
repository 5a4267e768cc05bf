using System;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            GameSession game = new GameSession(Console.Out);
            game.Start();
            Console.WriteLine(GameSession.Help);

            string line;
            while (!game.Ended && (line = Console.ReadLine()) != null)
            {
                game.Execute(line);
            }
        }
    }
}
