/*
 * Signals that a stage has finished. The packet carries no data, is sent reliably and in order,
 * and on arrival calls ReceivedStageFinish on the receiving multiplayer object.
 */
using Quasar.GameUtils.Network;

namespace FiringRange2.Logic.Mode.Arcade.Multiplayer
{
    class StageFinishedPacket : Packet
    {
        public StageFinishedPacket() :
            base(NetworkPacketType.StageFinished, SendDataOptions.ReliableInOrder)
        {

        }
        protected override void writePacket(Multiplayer multiplayer)
        {

        }

        public static StageFinishedPacket Receive(Multiplayer multiplayer, INetworkGamer sender)
        {
            StageFinishedPacket packet = new StageFinishedPacket();

            return packet;
        }

        public override void Process(Multiplayer multiplayer)
        {
            multiplayer.ReceivedStageFinish();
        }
    }
}
