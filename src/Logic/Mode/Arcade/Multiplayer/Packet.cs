/*
 * Frames multiplayer messages. Every packet is written as an int type tag followed by the subclass
 * payload into the session's shared PacketWriter, then sent through a local gamer. Receive reads
 * one message into the shared PacketReader and reads the tag. It drops a packet from a local
 * sender when its type disallows that, and it drops a single-notification type that arrives at any
 * local gamer other than the session's own. It then hands the reader to the matching subclass,
 * whose Process applies the decoded packet to the session. A subclass must read its fields in the
 * same order its writePacket writes them, because both sides share one stream position.
 */
using System;
using Quasar.GameUtils.Network;

namespace FiringRange2.Logic.Mode.Arcade.Multiplayer
{
    abstract class Packet
    {
        NetworkPacketType packetType;
        SendDataOptions sendDataOptions;

        /// <summary>
        /// Writes only the payload, because Send has already put the type tag into the writer
        /// before calling this.
        /// </summary>
        protected abstract void writePacket(Multiplayer multiplayer);

        public abstract void Process(Multiplayer multiplayer);

        public NetworkPacketType PacketType { get { return this.packetType; } }

        protected Packet(NetworkPacketType packetType, SendDataOptions sendDataOptions)
        {
            this.packetType = packetType;
            this.sendDataOptions = sendDataOptions;
        }

        public SendDataOptions SendOptions { get { return sendDataOptions; } }

        /// <summary>
        /// This overload targets one recipient; the overload below passes no recipient to SendData.
        /// </summary>
        public void Send(Multiplayer multiplayer, ILocalNetworkGamer gamer, INetworkGamer recipient)
        {
            
            multiplayer.PacketWriter.Write((int)PacketType);
            writePacket(multiplayer);
            try
            {
                gamer.SendData(multiplayer.PacketWriter, SendOptions, recipient);
            }
            catch (Exception)
            {
                
            }
        }

        public void Send(Multiplayer multiplayer, ILocalNetworkGamer gamer)
        {
            multiplayer.PacketWriter.Write((int)PacketType);
            writePacket(multiplayer);
            gamer.SendData(multiplayer.PacketWriter, SendOptions);
        }

        public static Packet Receive(Multiplayer multiplayer, ILocalNetworkGamer g)
        {
            INetworkGamer sender;
            // This read refills the shared PacketReader, so a packet must be fully decoded before
            // the next Receive call.
            g.ReceiveData(multiplayer.PacketReader, out sender);

            NetworkPacketType type = (NetworkPacketType)multiplayer.PacketReader.ReadInt32();

            //Ignore looped back input
            if (sender.IsLocal && !AllowLocalSenders(type))
            {
                return null;
            }

            //Ignore duplicated notification messages
            if (!AllowMultipleNotifications(type) && multiplayer.LocalGamer != g)
            {
                return null;
            }

            // Types without a case, like the filtered packets above, yield null, so callers must
            // skip null results.
            switch (type)
            {
                case NetworkPacketType.StageLoaded:
                    return StageLoadedPacket.Receive(sender);
                case NetworkPacketType.StageStart:
                    return StageStartPacket.Receive(multiplayer, sender);
                case NetworkPacketType.PlayerData:
                    return PlayerDataPacket.Receive(multiplayer, sender);
                case NetworkPacketType.PlayerEndedRound:
                    return PlayerEndedRoundPacket.Receive(multiplayer, sender);
                case NetworkPacketType.ScoreUpdate:
                    return ScoreUpdatePacket.Receive(multiplayer, sender);
                case NetworkPacketType.StageFinished:
                    return StageFinishedPacket.Receive(multiplayer, sender);
                default:
                    return null;
            }
        }

        public static bool AllowLocalSenders(NetworkPacketType type)
        {
            switch (type)
            {
                case NetworkPacketType.StageStart:
                case NetworkPacketType.StageLoaded:
                case NetworkPacketType.StageFinished:
                    return false;
            }

            return false;
        }

        /// <summary>
        /// The three stage notifications are accepted once per machine; any other type is accepted
        /// on every local gamer.
        /// </summary>
        public static bool AllowMultipleNotifications(NetworkPacketType type)
        {
            switch (type)
            {
                case NetworkPacketType.StageStart:
                case NetworkPacketType.StageLoaded:
                case NetworkPacketType.StageFinished:
                    return false;
            }

            return true;
        }
    }
}
