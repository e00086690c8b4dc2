/*
 * The host: does Unity's part for the game's scripts. It registers the scenes the scripts load,
 * opens Title (or the scene named by an argument; --exhibition starts the exhibition build) and
 * runs the commands read from standard input, one a line, printing what `show` finds on the screen.
 */
using System;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Session.Start(args);
            string line;
            while (!Session.Ended && (line = Console.ReadLine()) != null)
            {
                string output = Session.Do(line);
                if (output.Length > 0) Console.Write(output);
            }
            return 0;
        }
    }
}
