/*
 * Starts the game: creates a 1280 by 720 XNA game host, initializes the platform and network
 * interfaces with it, then runs FiringRange2Game on it.
 */
using Quasar.Global;
using Quasar.GameUtils.XBLIG.Game;
using Quasar.GameUtils.XBLIG.Network;

namespace FiringRange2
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            XNAGame xnaGame = new SimpleXNAGame(1280, 720, true, true, true, false);
            XBLIGPlatformInterface.Init(xnaGame);
            XBLIGNetworkInterface.Init(xnaGame);
            xnaGame.Run(new FiringRange2Game());
        }
    }
}
