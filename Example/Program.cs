// The example: plays Unity's part for the CraftCards scripts, and is the Forge platform package's caller.
// dotnet run --project Example -- SCENE [cards.json]   (SCENE: hand, booster, upgrade, platform; commands on standard input)
using System;
using System.IO;

namespace CraftCards.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : "";
            if (scene != "hand" && scene != "booster" && scene != "upgrade" && scene != "platform")
            {
                Console.WriteLine("usage: Example SCENE [cards.json], SCENE one of hand, booster, upgrade, platform");
                return 2;
            }
            Scenes.Register(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "cards.json"));
            Scenes.Load(scene);

            string line;
            while ((line = Console.ReadLine()) != null) Commands.Run(line);
            return 0;
        }
    }
}
