// The start: does the engine's part (the player loop of the stand-in in stubs/Unity) and loads the master scene.
using System;
using System.Globalization;
using Sollevik.MasterScene;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Parses the run's options, registers the scenes, hooks log lines onto scene loads and
    /// transitions, loads the start scene and runs the frame loop for the chosen game time.
    /// </summary>
    public static class Program
    {
        const string Usage = "usage: dotnet run --project host [-- [--seconds N] [--fps N] [--scene NAME]]\n"
            + "  --seconds N   seconds of game time to run (default 60); Application.Quit ends it sooner\n"
            + "  --fps N       frames per second of game time (default 60)\n"
            + "  --scene NAME  start in this scene (e.g. MainMenu) instead of the master scene and the main menu's Play";

        public static int Main(string[] args)
        {
            float seconds = 60f, fps = 60f;
            string scene = Scenes.Master;
            for (int i = 0; i < args.Length; i++)
            {
                // Each option takes the next argument as its value. A flag given last with no
                // value, or any unknown argument, prints the usage and returns 2, while --help
                // returns 0. The invariant culture makes "0.5" read as half a second under any
                // locale, and a non-number throws.
                if (args[i] == "--seconds" && i + 1 < args.Length) seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--fps" && i + 1 < args.Length) fps = float.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
                else { Console.WriteLine(Usage); return args[i] == "--help" ? 0 : 2; }
            }

            Scenes.Register();
            // These handlers only log scene loads, unloads and the master's transitions; they
            // change nothing in the run.
            SceneManager.sceneLoaded += (scene, mode) => Debug.Log($"[host] scene loaded: {scene.name} ({mode})");
            SceneManager.sceneUnloaded += scene => Debug.Log($"[host] scene unloaded: {scene.name}");
            MasterScene_Manager._onStartTransistioning += () => Debug.Log("[host] transition started");
            MasterScene_Manager._onFinishTransistioning += () => Debug.Log($"[host] transition finished, current scene: {MasterScene_Manager._CurrentScene}");

            if (Application.CanStreamedLevelBeLoaded(scene)) SceneManager.LoadScene(scene);
            else { Console.WriteLine($"no scene named {scene}\n{Usage}"); return 2; }
            // The frame step is the reciprocal of fps: at 60 fps each frame advances game time by
            // about 0.0167 s, so 60 seconds make about 3600 frames.
            EngineLoop.Run(seconds, 1f / fps);
            // Reached once the loop returns; Time.time and Time.frameCount then show how far the
            // run got.
            Debug.Log($"[host] stopped after {Time.time:0.##} s of game time, {Time.frameCount} frames; current scene: {MasterScene_Manager._CurrentScene}");
            return 0;
        }
    }
}
