/*
 * Builds the network message a player sends when their round ends, carrying score, accuracy and
 * targets hit. On the receiving side it reads these values and passes them to the Multiplayer
 * object as the opponent's result. Sending and receiving each reuse one shared static instance, so
 * every call to GetPacket or Receive overwrites the previous packet of that kind. The write order
 * in writePacket (int, float, int) must match the read order in Receive.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Network;

namespace FiringRange2.Logic.Mode.Arcade.Multiplayer
{
    internal class PlayerEndedRoundPacket : Packet
    {
        private static PlayerEndedRoundPacket sendPacket = new PlayerEndedRoundPacket();
        private static PlayerEndedRoundPacket receivePacket = new PlayerEndedRoundPacket();

        private int score;
        private float accuracy;
        private int targetsHit;
        private INetworkGamer sender;

        /// <summary>
        /// The returned object is the shared send instance, so it should be sent before GetPacket
        /// is called again.
        /// </summary>
        public static PlayerEndedRoundPacket GetPacket(int score, float accuracy, int targetsHit)
        {
            sendPacket.score = score;
            sendPacket.accuracy = accuracy;
            sendPacket.targetsHit = targetsHit;

            return sendPacket;
        }

        /// <summary>
        /// The constructor is protected, so the only instances are the two static ones. Each packet
        /// is tagged with its type and sent reliably and in order.
        /// </summary>
        protected PlayerEndedRoundPacket() : base(NetworkPacketType.PlayerEndedRound, SendDataOptions.ReliableInOrder) { }

        protected override void writePacket(Multiplayer multiplayer)
        {
            multiplayer.PacketWriter.Write(this.score);
            multiplayer.PacketWriter.Write(this.accuracy);
            multiplayer.PacketWriter.Write(this.targetsHit);
        }
        /// <summary>
        /// This overwrites the shared receive instance, so its fields are valid only until the next
        /// packet of this type arrives.
        /// </summary>
        public static PlayerEndedRoundPacket Receive(Multiplayer multiplayer, INetworkGamer sender)
        {
            var result = receivePacket;
            result.sender = sender;
            result.score = multiplayer.PacketReader.ReadInt32();
            result.accuracy = multiplayer.PacketReader.ReadSingle();
            result.targetsHit = multiplayer.PacketReader.ReadInt32();

            return result;
        }

        public override void Process(Multiplayer multiplayer)
        {
            multiplayer.OpponentEndedRound(score, accuracy, targetsHit);
        }
    }
}
