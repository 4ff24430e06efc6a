// Stand-in for player sign-in, presence, the Guide and network start-up: one signed-in gamer, presence and the Guide do nothing.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.XBLIG.Game;

namespace Quasar.GameUtils.Player
{
    public static partial class Player
    {
        public const string GuestName = "Guest";

        public static void SetPresence(GamerPresenceMode mode)
        {
        }

        public static void SetPresence(GamerPresenceMode mode, int value)
        {
        }

        /// <summary>
        /// The gamertag of the gamer signed in at that index, or GuestName.
        /// </summary>
        public static string GetPlayerName(PlayerIndex playerIndex)
        {
            return playerIndex == SignedInGamer.Player1.PlayerIndex ? SignedInGamer.Player1.Gamertag : GuestName;
        }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    public static partial class Guide
    {
        public static void ShowGameInvite(PlayerIndex playerIndex, IEnumerable<Gamer> recipients)
        {
        }
    }
}

namespace Quasar.GameUtils.XBLIG.Network
{
    public static partial class XBLIGNetworkInterface
    {
        /// <summary>
        /// Nothing to start: NetworkInterface.Instance works in-process from the start.
        /// </summary>
        public static void Init(XNAGame game)
        {
        }
    }
}
