// The start: does the engine's part (loads the first scene, runs frames, feeds input from standard input).
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var runner = new HostRunner();
            runner.Boot();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!runner.Command(line))
                {
                    break;
                }
            }
            if (!runner.Quit)
            {
                runner.Command("quit");
            }
            return 0;
        }
    }
}
