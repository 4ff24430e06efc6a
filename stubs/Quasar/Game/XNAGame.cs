// Stand-in for the XNA game host: runs the game headless at a fixed step, reads the text gamepad from standard input and prints the text screen.
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.Global;

namespace Quasar.GameUtils.XBLIG.Game
{
    /// <summary>The host of a game.</summary>
    public partial class XNAGame
    {
        private BaseGame game;
        private TextScreen screen;
        private TextGamepad pad;

        public XNAGame(int width, int height)
        {
            Engine.BackBufferSize = new Vector2(width, height);
        }

        /// <summary>Runs the game with the text gamepad on standard input and the text screen on standard output.</summary>
        public void Run(BaseGame game)
        {
            Begin(game, Console.Out);
            string line;
            while (!game.Finished && (line = Console.In.ReadLine()) != null)
                Command(line);
            End();
        }

        /// <summary>Starts the game: the start hooks in order, then the main screen is shown.</summary>
        internal void Begin(BaseGame game, TextWriter output)
        {
            this.game = game;
            screen = new TextScreen(output);
            pad = new TextGamepad();
            game.Start();
            screen.Show(game, true);
        }

        /// <summary>Runs one text gamepad command, then shows the screen if it changed.</summary>
        internal void Command(string line)
        {
            int frames = pad.Apply(line);
            for (int i = 0; i < frames && !game.Finished; i++)
            {
                pad.Feed(i);
                Timer.DefaultTimer.Clock();
                game.MainLoop();
                game.SwitchSection();
            }
            if (frames > 0)
                screen.Show(game);
        }

        /// <summary>Ends the game; Dispose runs, so saves happen.</summary>
        internal void End()
        {
            game.Dispose();
            Quasar.GameUtils.Storage.StorageManager.Instance.SaveNow();
        }
    }

    /// <summary>The game host used by the program.</summary>
    public partial class SimpleXNAGame
    {
        public SimpleXNAGame(int width, int height, bool fullScreen, bool multiSampling, bool vSync, bool fixedStep)
            : base(width, height)
        {
        }
    }
}
