// The host's console: starts the game (or, with "editor", the level editor) and reads a player's typed commands.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new GameHost();
            host.Boot(Array.IndexOf(args, "editor") >= 0);
            Console.WriteLine(GameHost.Help);
            Console.WriteLine(host.Look());
            string line;
            while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine(host.Command(line));
            }
            return 0;
        }
    }
}
