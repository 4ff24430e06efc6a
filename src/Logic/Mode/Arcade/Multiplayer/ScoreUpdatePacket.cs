/*
 * Carries one player's score, accuracy and targets hit as a reliable ScoreUpdate packet, and
 * applies a received one as the opponent's score. Each direction reuses a single static instance.
 * A packet returned by GetPacket or Receive is therefore overwritten by the next call and must be
 * sent or processed before then.
 */
using Quasar.GameUtils.Network;

namespace FiringRange2.Logic.Mode.Arcade.Multiplayer
{
    class ScoreUpdatePacket : Packet
    {
        private static ScoreUpdatePacket sendPacket = new ScoreUpdatePacket();

        private static ScoreUpdatePacket receivePacket = new ScoreUpdatePacket();

        private int score;

        private float accuracy;

        private int targetsHit;

        public static ScoreUpdatePacket GetPacket(int score, float accuracy, int targetsHit)
        {
            sendPacket.score = score;
            sendPacket.accuracy = accuracy;
            sendPacket.targetsHit = targetsHit;

            return sendPacket;
        }

        protected ScoreUpdatePacket()
            : base(NetworkPacketType.ScoreUpdate,  SendDataOptions.Reliable)
        {
        }

        /// <summary>
        /// The write order (int, float, int) must match the read order in Receive, or the fields
        /// are misread on the other side.
        /// </summary>
        protected override void writePacket(Multiplayer multiplayer)
        {
            multiplayer.PacketWriter.Write(score);
            multiplayer.PacketWriter.Write(accuracy);
            multiplayer.PacketWriter.Write(targetsHit);
        }

        public static ScoreUpdatePacket Receive(Multiplayer multiplayer, INetworkGamer sender)
        {
            ScoreUpdatePacket packet = receivePacket; //No extra memory is allocated :D
            packet.score = multiplayer.PacketReader.ReadInt32();
            packet.accuracy = multiplayer.PacketReader.ReadSingle();
            packet.targetsHit = multiplayer.PacketReader.ReadInt32();

            return packet;
        }

        public override void Process(Multiplayer multiplayer)
        {
            // The values read in Receive are handed straight to the multiplayer state as the
            // opponent's figures.
            multiplayer.SetOpponentScore(score, accuracy, targetsHit);
        }

    }
}
