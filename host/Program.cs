// The start: does the engine's part (loads the first scene, runs frames, feeds input).
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("host: the game is not yet built into the start.");
            return 0;
        }
    }
}
