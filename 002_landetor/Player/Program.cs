// The start: does what the Unity player does with the first scene, and no more.
//   dotnet run --project 002_landetor/Player [-- SceneName [frames]]
// Opens the boot scene "Loader" (or the scene named), then runs frames until the game quits, or for the number of
// frames given; the log goes to the console.
using System;
using UnityEngine;

namespace landetor.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string firstScene = args.Length > 0 ? args[0] : "Loader";
            int frames = args.Length > 1 ? int.Parse(args[1]) : -1;
            Scenes.Register();
            Scenes.Start(firstScene);
            for (int frame = 0; frames < 0 || frame < frames; frame++)
            {
                EngineHost.RunFrame();
                if (EngineHost.QuitRequested)
                {
                    break;
                }
                if (frames < 0)
                {
                    // Played in real time when no frame count is given, so the network has time to answer.
                    System.Threading.Thread.Sleep((int)(EngineHost.FrameTime * 1000));
                }
            }
            return 0;
        }
    }
}
