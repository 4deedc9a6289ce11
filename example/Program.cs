using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the scene named on the command line (Housing by default) and runs the commands read from
    /// standard input, one a line, printing the status after each, until the input ends or the game quits.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Game.Start(args.Length > 0 ? args[0] : "Housing");
            Console.WriteLine(Game.Status());
            string line;
            while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "") continue;
                Console.WriteLine(Game.Run(line));
            }
        }
    }
}
