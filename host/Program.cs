// The start: does the engine's part (loads the first scene, or the scene named by the first argument, runs frames, feeds input from standard input).
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var runner = new HostRunner();
            runner.Boot(args.Length > 0 ? args[0] : Scenes.BootstrapScene.Name);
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
