using Quasar.GameUtils.Network;

namespace FiringRange2.Logic.Mode.Arcade.Multiplayer
{
    /// <summary>
    /// Carries no data; arriving at all tells the host that the sender has finished loading the
    /// stage.
    /// </summary>
    class StageLoadedPacket : Packet
    {
        private INetworkGamer sender; 

        /// <summary>
        /// Sent reliable, since it goes only once, and in order so it cannot overtake packets
        /// sent before it by the same gamer.
        /// </summary>
        public StageLoadedPacket()
            : base(NetworkPacketType.StageLoaded, SendDataOptions.ReliableInOrder)
        {            
        }

        protected override void writePacket(Multiplayer multiplayer)
        {
        }

        /// <summary>
        /// Builds the received packet by storing only the sender, since the payload is empty.
        /// </summary>
        public static StageLoadedPacket Receive(INetworkGamer sender)
        {
            return new StageLoadedPacket()
                              {
                                  sender = sender,                                  
                              };
        }

        public override void Process(Multiplayer multiplayer)
        {
            multiplayer.addReadyPlayer(sender);        
        }
    }
}
