// Stand-in for the platform services: always the trial version, purchases never go through, nothing is sent to friends.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.GameUtils.Awards;

namespace Quasar.GameUtils.Game
{
    public partial class PlatformInterface
    {
        private static PlatformInterface instance;

        public static PlatformInterface Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlatformInterface();
                return instance;
            }
            internal set { instance = value; }
        }

        /// <summary>True unless a test sets the full version.</summary>
        public bool IsTrial { get; internal set; } = true;

        /// <summary>No system overlay is ever shown.</summary>
        public bool IsGuideVisible
        {
            get { return false; }
        }

        /// <summary>The purchase never goes through: always answers unpaid.</summary>
        public bool TryBuy(PlayerIndex playerIndex, Quasar.GUI.Layout layout)
        {
            return false;
        }

        /// <summary>The one signed-in profile sits on controller One; other controllers have none.</summary>
        public ISignedInGamer GetGamer(PlayerIndex playerIndex)
        {
            return playerIndex == PlayerIndex.One ? SignedInGamer.Player1 : null;
        }

        /// <summary>Sends nothing.</summary>
        public void SendToFriends(PlayerIndex playerIndex, string message)
        {
        }

        /// <summary>Shows nothing.</summary>
        public void ShowGamerCard(PlayerIndex playerIndex, Gamer gamer)
        {
        }

        /// <summary>Starts a fresh award manager.</summary>
        public void InitAwardManager()
        {
            AwardManager.Instance = new AwardManager();
        }
    }
}

namespace Quasar.GameUtils.XBLIG.Game
{
    public static partial class XBLIGPlatformInterface
    {
        /// <summary>Installs a fresh platform interface (trial version).</summary>
        public static void Init(XNAGame game)
        {
            Quasar.GameUtils.Game.PlatformInterface.Instance = new Quasar.GameUtils.Game.PlatformInterface();
        }
    }
}
