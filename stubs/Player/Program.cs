// The start: stands in for the engine's player. Starts the server stand-in, builds the scene, runs the frame loop
// at about real speed and reads typed commands (see README) from standard input until `quit` or its end.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        const float Frame = 0.02f;

        public static void Main(string[] args)
        {
            var config = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "config.json")));
            var api = new Uri((string)config["gameApi"]);
            string data = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "player-data");
            var server = new GameServer.Server(api.Port, Path.Combine(data, "server-state.json"));
            server.Start();
            SceneBuilder.Build(data, api.ToString());

            // Each 0.02 s frame is followed by a 20 ms sleep, so game time runs at about real
            // speed, unlike the fast test Wait.
            Commands.Wait = seconds =>
            {
                for (float t = 0; t < seconds; t += Frame) { Loop.Step(Frame); Thread.Sleep((int)(Frame * 1000)); }
            };
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Commands.Wait(3f);
            while (!Application.quitRequested)
            {
                if (lines.TryTake(out var line, (int)(Frame * 1000)))
                {
                    if (line.Trim() == "quit") break;
                    Console.WriteLine("> " + line);
                    var output = Commands.Run(line);
                    if (output.Length > 0) Console.Write(output.EndsWith("\n") ? output : output + "\n");
                    Commands.Wait(1f);
                }
                else if (lines.IsCompleted) break;
                else Loop.Step(Frame);
            }
            server.Stop();
        }
    }
}
