// Starts the game as FinalProject.Program.Main does, with the virtual pads of VirtualGamePads driven
// from standard input, one "player control value" line at a time.
using System;
using System.Threading;
using FinalProject;

namespace GamePads
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                VirtualGamePads pads = new VirtualGamePads(game);
                game.Components.Add(pads);
                Thread input = new Thread(() =>
                {
                    string line;
                    while ((line = Console.ReadLine()) != null)
                        pads.Enqueue(line);
                });
                input.IsBackground = true;
                input.Start();
                game.Run();
            }
        }
    }
}
