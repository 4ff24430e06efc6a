using System;
using System.IO;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Stats;
using Quasar.GameUtils.XBLIG.Game;
using Quasar.GameUtils.XBLIG.Network;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FiringRange2.Tests
{
    /// <summary>
    /// Runs the game as Program does, with a temporary save folder (deleted when disposed), fed one
    /// text gamepad command at a time; Screen is what the text screen printed.
    /// </summary>
    internal sealed class GameHost : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        private readonly bool fullVersion;
        private XNAGame xnaGame;
        private bool ended;

        public GameHost(string saveFolder = null, bool fullVersion = false)
        {
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "fr2-tests-" + Guid.NewGuid().ToString("N"));
            this.fullVersion = fullVersion;
            Start();
        }

        private void Start()
        {
            ended = false;
            StorageDevice.RootFolder = SaveFolder;
            // The managers are loaded from the save folder of this run.
            StatsManager.Instance = new StatsManager();
            FiringRange2.Scores.GameScoreManager.Instance.Load();
            xnaGame = new SimpleXNAGame(1280, 720, true, true, true, false);
            XBLIGPlatformInterface.Init(xnaGame);
            XBLIGNetworkInterface.Init(xnaGame);
            PlatformInterface.Instance.IsTrial = !fullVersion;
            Game = new FiringRange2Game();
            xnaGame.Begin(Game, output);
        }

        public string SaveFolder { get; private set; }

        public FiringRange2Game Game { get; private set; }

        public string Screen { get { return output.ToString(); } }

        /// <summary>Runs the commands, one a line, and returns what the screen printed meanwhile.</summary>
        public string Send(string commands)
        {
            int start = output.GetStringBuilder().Length;
            foreach (string line in commands.Split('\n'))
                xnaGame.Command(line);
            return output.ToString().Substring(start);
        }

        /// <summary>Ends the game as the end of the input does: Dispose runs and saves are written.</summary>
        public void End()
        {
            if (ended)
                return;
            ended = true;
            xnaGame.End();
        }

        /// <summary>Ends the game, then starts it again on the same save folder, as the next start of the program.</summary>
        public void Restart()
        {
            End();
            Start();
        }

        public void Dispose()
        {
            End();
            PlatformInterface.Instance.IsTrial = true;
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }
    }
}
