using System;
using System.Collections.Generic;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Builds the Player's scene against one server stand-in on a free loopback port, and drives the game
    // with the Player's commands, running the frame loop fast.
    public class GameDriver
    {
        static GameServer.Server server;
        static readonly string StateFile = Path.Combine(Path.GetTempPath(), "game-tests", "server-" + Guid.NewGuid().ToString("N") + ".json");
        public readonly List<string> Log = new List<string>();
        public readonly string DataDir;

        public GameDriver(bool boot = true)
        {
            if (server == null) { Directory.CreateDirectory(Path.GetDirectoryName(StateFile)); server = new GameServer.Server(0, StateFile); server.Start(); }
            DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Application.logMessageReceived += (msg, stack, type) => Log.Add(msg);
            if (boot) Start();
        }

        public void Start()
        {
            SceneBuilder.Build(DataDir, "http://127.0.0.1:" + server.Port + "/");
            Run(6f);
        }

        public void Run(float seconds) { Commands.Wait(seconds); }

        /// <summary>Runs a Player command, then lets two seconds of game time pass.</summary>
        public string Do(string command)
        {
            string output = Commands.Run(command);
            Run(2f);
            return output;
        }

        public string Screen { get { return Commands.Screen(); } }

        /// <summary>A new user who played as a guest: on the chapter list.</summary>
        public static GameDriver Guest()
        {
            var game = new GameDriver();
            game.Do("tap TitleScreen.PlayClickEvent");
            return game;
        }

        /// <summary>Signs up with e-mail from the My account screen, through the game's sign-up screen.</summary>
        public string SignUp(string email = null, string password = "secret", string name = null)
        {
            email = email ?? Guid.NewGuid().ToString("N") + "@example.com";
            Do("tap MyAccountScreen.DontHaveWelsanoClickEvent");
            Do("set SignupWelsanoAccount.inputEmailAddress " + email);
            Do("set SignupWelsanoAccount.inputPassword " + password);
            if (name != null) Do("set SignupWelsanoAccount.inputNameOfCharacter " + name);
            Do("tap SignupWelsanoAccount.SignUpWithWelsanoAccountClickEvent");
            return email;
        }

        public GameServer.Server Server { get { return server; } }

        /// <summary>A new server stand-in on the same port and saved state, as a second start of the Player has.</summary>
        public void RestartServer()
        {
            server.Stop();
            server = new GameServer.Server(server.Port, StateFile);
            server.Start();
        }
    }
}
