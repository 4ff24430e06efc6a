using FiringRange2.Logic.Mode.Arcade.Multiplayer;

using Quasar.GameUtils.Network;

using Microsoft.Xna.Framework;
using Quasar;

namespace FiringRange2.Logic.Mode.Arcade.Multiplayer
{
    /// <summary>
    /// Carries one player's data to the opponent, sent reliable so that it is not lost and in
    /// order so that older data is not applied after newer.
    /// </summary>
    internal class PlayerDataPacket : Packet
    {
        private Multiplayer.PlayerData playerData;
        
        public PlayerDataPacket(Multiplayer multiplayer, Multiplayer.PlayerData playerData) :
            base(NetworkPacketType.PlayerData, SendDataOptions.ReliableInOrder)
        {
            this.playerData = playerData;
        }

        protected override void writePacket(Multiplayer multiplayer)
        {
            playerData.WritePacket(multiplayer.PacketWriter);
        }

        /// <summary>
        /// Builds the packet around the sender's identity and then fills it from the reader's
        /// current position.
        /// </summary>
        public static PlayerDataPacket Receive(Multiplayer multiplayer, INetworkGamer sender)
        {
            PlayerDataPacket result = new PlayerDataPacket(multiplayer, new Multiplayer.PlayerData(sender));
            result.playerData.ReadPacket(multiplayer.PacketReader);
            return result;
        }

        /// <summary>
        /// Replaces the opponent data stored in the multiplayer session with the received data.
        /// </summary>
        public override void Process(Multiplayer multiplayer)
        {
            multiplayer.SetOpponentData(playerData);
        }
    }
}
