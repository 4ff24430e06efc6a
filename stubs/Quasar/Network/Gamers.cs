// Stand-in for signed-in and network gamers: "Player1" is signed in; each session shows every gamer through its own view.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.GameUtils.Game;

namespace Microsoft.Xna.Framework.GamerServices
{
    public partial class Gamer
    {
        public Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public string Gamertag { get; private set; }
    }
}

namespace Quasar.GameUtils.Game
{
    public partial interface ISignedInGamer
    {
        string Gamertag { get; }
        PlayerIndex PlayerIndex { get; }
        bool IsSignedInToService { get; }
        bool AllowOnlineSessions { get; }
    }

    /// <summary>
    /// A profile signed in on one machine. Player1 is the program's own; a test makes another
    /// (e.g. new SignedInGamer("Player2", PlayerIndex.Two)) to play a second machine.
    /// </summary>
    internal class SignedInGamer : ISignedInGamer
    {
        internal static readonly SignedInGamer Player1 = new SignedInGamer("Player1", PlayerIndex.One);

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
        }

        public string Gamertag { get; private set; }
        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToService { get { return true; } }
        public bool AllowOnlineSessions { get { return true; } }
    }
}

namespace Quasar.GameUtils.Network
{
    public partial interface INetworkGamer
    {
        Gamer Gamer { get; }
        bool IsLocal { get; }
        bool IsHost { get; }
        object Tag { get; set; }
    }

    public partial interface ILocalNetworkGamer
    {
        ISignedInGamer SignedInGamer { get; }
        bool IsReady { get; set; }
        bool IsDataAvailable { get; }
        void SendData(IPacketWriter writer, SendDataOptions options);
        void SendData(IPacketWriter writer, SendDataOptions options, INetworkGamer recipient);
        void ReceiveData(IPacketReader reader, out INetworkGamer sender);
        void SendPartyInvites();
    }

    /// <summary>
    /// One session's view of a gamer playing on some session (machine): Owner.
    /// </summary>
    internal class NetworkGamer : INetworkGamer
    {
        internal readonly Session Owner;

        internal NetworkGamer(Session owner)
        {
            Owner = owner;
        }

        public Gamer Gamer { get { return Owner.LocalGamer.OwnGamer; } }
        public bool IsLocal { get { return Owner.LocalGamer == this; } }
        public bool IsHost { get { return Owner.IsHost; } }
        public object Tag { get; set; }
    }

    internal class LocalNetworkGamer : NetworkGamer, ILocalNetworkGamer
    {
        internal readonly Gamer OwnGamer;
        readonly Queue<KeyValuePair<Session, byte[]>> inbox = new Queue<KeyValuePair<Session, byte[]>>();

        internal LocalNetworkGamer(Session owner, ISignedInGamer signedInGamer) : base(owner)
        {
            SignedInGamer = signedInGamer;
            OwnGamer = new Gamer(signedInGamer.Gamertag);
        }

        public ISignedInGamer SignedInGamer { get; private set; }
        public bool IsReady { get; set; }
        public bool IsDataAvailable { get { return inbox.Count > 0; } }

        /// <summary>
        /// Sends to every other gamer of the session; once the game has ended for this machine
        /// (its host left) there is no one to send to.
        /// </summary>
        public void SendData(IPacketWriter writer, SendDataOptions options)
        {
            byte[] data = ((PacketBufferWriter)writer).TakeData();
            if (Owner.IsDisposed) throw new ObjectDisposedException("Session");
            foreach (Session other in Owner.Members())
            {
                if (other != Owner) other.LocalGamer.Deliver(Owner, data);
            }
        }

        /// <summary>
        /// Sends to one gamer; a gamer who has left gets nothing.
        /// </summary>
        public void SendData(IPacketWriter writer, SendDataOptions options, INetworkGamer recipient)
        {
            byte[] data = ((PacketBufferWriter)writer).TakeData();
            if (Owner.IsDisposed) throw new ObjectDisposedException("Session");
            Session to = ((NetworkGamer)recipient).Owner;
            if (Owner.Members().Contains(to)) to.LocalGamer.Deliver(Owner, data);
        }

        public void ReceiveData(IPacketReader reader, out INetworkGamer sender)
        {
            if (inbox.Count == 0) throw new InvalidOperationException("No data available.");
            KeyValuePair<Session, byte[]> packet = inbox.Dequeue();
            ((PacketBufferReader)reader).Load(packet.Value);
            sender = Owner.ViewOf(packet.Key);
        }

        public void SendPartyInvites()
        {
        }

        internal void Deliver(Session from, byte[] data)
        {
            inbox.Enqueue(new KeyValuePair<Session, byte[]>(from, data));
        }
    }
}
