/*
 * Carries the random seed that starts a stage, sent reliably and in order; on receipt it passes
 * that seed to the session's StartStage.
 */
namespace FiringRange2.Logic.Mode.Arcade.Multiplayer
{
    class StageStartPacket : Packet
    {
        private int randSeed;

        public StageStartPacket(int randSeed)
            : base(NetworkPacketType.StageStart, Quasar.GameUtils.Network.SendDataOptions.InOrder | Quasar.GameUtils.Network.SendDataOptions.Reliable)
        {
            this.randSeed = randSeed;
        }

        /// <summary>
        /// Only Receive uses this constructor, and it fills the seed from the reader afterwards.
        /// </summary>
        private StageStartPacket()
            : base(NetworkPacketType.StageStart, Quasar.GameUtils.Network.SendDataOptions.InOrder | Quasar.GameUtils.Network.SendDataOptions.Reliable)
        {
        }

        protected override void writePacket(Multiplayer multiplayer)
        {
            multiplayer.PacketWriter.Write(randSeed);
        }

        public static StageStartPacket Receive(Multiplayer multiplayer, Quasar.GameUtils.Network.INetworkGamer sender)
        {
            StageStartPacket p = new StageStartPacket();
            // Packet.Receive has already consumed the type tag, so the next int is the seed that
            // writePacket wrote.
            p.randSeed = multiplayer.PacketReader.ReadInt32();
            return p;
        }

        public override void Process(Multiplayer multiplayer)
        {
            multiplayer.StartStage(randSeed);
        }
    }
}
