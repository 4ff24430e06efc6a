// Stand-in for a network session: one machine's view of a game kept in the in-process registry of hosted games.
using System;
using System.Collections.Generic;
using Quasar.GameUtils.Game;

namespace Quasar.GameUtils.Network
{
    /// <summary>
    /// A game shared by the machines (Sessions) in it. It is listed in the registry from its
    /// creation until its host leaves.
    /// </summary>
    internal class HostedSession
    {
        /// <summary>
        /// Every hosted game sits in this one static list in the running process, so the machines
        /// of a game are Session objects in the same program, not peers reached over a network as
        /// in a real network session.
        /// </summary>
        internal static readonly List<HostedSession> Registry = new List<HostedSession>();

        internal readonly SessionType Type;
        internal readonly int MaxGamers;
        internal readonly int PrivateSlots;
        internal readonly SessionProperties Properties;
        internal readonly List<Session> Members = new List<Session>();
        internal SessionState State = SessionState.Lobby;
        internal Session Host;
        byte nextId;

        internal HostedSession(SessionType type, int maxGamers, int privateSlots, SessionProperties properties)
        {
            Type = type;
            MaxGamers = maxGamers;
            PrivateSlots = privateSlots;
            Properties = properties;
        }

        int PrivateSlotsUsed
        {
            get
            {
                int used = 0;
                foreach (Session s in Members)
                {
                    if (s.InPrivateSlot) used++;
                }
                return used;
            }
        }

        internal int OpenPublicSlots { get { return Math.Max(0, MaxGamers - PrivateSlots - (Members.Count - PrivateSlotsUsed)); } }

        internal int OpenPrivateSlots { get { return Math.Max(0, PrivateSlots - PrivateSlotsUsed); } }

        /// <summary>
        /// Joins through a public slot, or a private one first when invited.
        /// </summary>
        internal Session Join(ISignedInGamer gamer, bool invited)
        {
            if (!Registry.Contains(this)) throw new NetworkSessionJoinException(SessionJoinError.NotFound);
            if (State != SessionState.Lobby) throw new NetworkSessionJoinException(SessionJoinError.NotJoinable);
            bool privateSlot = invited && OpenPrivateSlots > 0;
            if (!privateSlot && OpenPublicSlots == 0) throw new NetworkSessionJoinException(SessionJoinError.Full);
            return Add(gamer, privateSlot);
        }

        internal Session Add(ISignedInGamer gamer, bool privateSlot)
        {
            Session session = new Session(this, gamer, nextId++, privateSlot);
            foreach (Session member in Members)
            {
                member.OnGamerJoined(session);
            }
            Members.Add(session);
            return session;
        }

        /// <summary>
        /// The others see the gamer leave; if it was the host, the game ends for all of them.
        /// </summary>
        internal void Leave(Session session)
        {
            Members.Remove(session);
            foreach (Session member in Members)
            {
                member.OnGamerLeft(session);
            }
            if (session == Host)
            {
                Registry.Remove(this);
                State = SessionState.Ended;
                foreach (Session member in Members)
                {
                    member.OnEnded(SessionEndReason.RemoteGamerLeft);
                }
                Members.Clear();
            }
        }

        internal void StartGame()
        {
            State = SessionState.Playing;
            foreach (Session member in Members)
            {
                member.OnGameStarted();
            }
        }
    }

    public partial class Session
    {
        internal readonly HostedSession Hub;
        internal readonly LocalNetworkGamer LocalGamer;
        internal readonly byte Id;
        internal readonly bool InPrivateSlot;
        readonly Dictionary<Session, NetworkGamer> views = new Dictionary<Session, NetworkGamer>();
        readonly List<NetworkGamer> gamers = new List<NetworkGamer>();
        readonly Queue<Action> pendingEvents = new Queue<Action>();
        bool ended;
        bool disposed;

        internal Session(HostedSession hub, ISignedInGamer signedInGamer, byte id, bool inPrivateSlot)
        {
            Hub = hub;
            Id = id;
            InPrivateSlot = inPrivateSlot;
            LocalGamer = new LocalNetworkGamer(this, signedInGamer);
            views[this] = LocalGamer;
            foreach (Session member in hub.Members)
            {
                gamers.Add(ViewOf(member));
            }
            gamers.Add(LocalGamer);
        }

        public event Action<object, GamerJoinedEventArgs> GamerJoined;
        public event Action<object, GameStartedEventArgs> GameStarted;
        public event Action<object, GamerLeftEventArgs> GamerLeft;
        public event Action<object, SessionEndedEventArgs> SessionEnded;

        public ISessionProperties SessionProperties { get { return Hub.Properties; } }

        public SessionState SessionState { get { return ended ? SessionState.Ended : Hub.State; } }

        public int AllGamersCount { get { return gamers.Count; } }

        public bool IsHost { get { return Hub.Host == this; } }

        public bool IsEveryoneReady
        {
            get
            {
                foreach (NetworkGamer g in gamers)
                {
                    if (!g.Owner.LocalGamer.IsReady) return false;
                }
                return true;
            }
        }

        public INetworkGamer Host
        {
            get
            {
                foreach (NetworkGamer g in gamers)
                {
                    if (g.Owner == Hub.Host) return g;
                }
                return null;
            }
        }

        public ILocalNetworkGamer GetLocalGamer(int index)
        {
            if (index != 0) throw new ArgumentOutOfRangeException("index");
            return LocalGamer;
        }

        public INetworkGamer GetGamer(int index)
        {
            return gamers[index];
        }

        public INetworkGamer FindGamerById(byte id)
        {
            foreach (NetworkGamer g in gamers)
            {
                if (g.Owner.Id == id) return g;
            }
            return null;
        }

        public IPacketReader CreatePacketReader()
        {
            return new PacketBufferReader();
        }

        public IPacketWriter CreatePacketWriter()
        {
            return new PacketBufferWriter();
        }

        /// <summary>
        /// Moves every machine of the game from the lobby to playing; only the host may.
        /// </summary>
        public void StartGame()
        {
            if (!IsHost || SessionState != SessionState.Lobby) throw new InvalidOperationException("Only the host can start the game, from the lobby.");
            Hub.StartGame();
        }

        /// <summary>
        /// Raises the events that happened since the last update, in order; stops if a handler
        /// disposes the session.
        /// </summary>
        public void Update()
        {
            while (!disposed && pendingEvents.Count > 0)
            {
                pendingEvents.Dequeue()();
            }
        }

        /// <summary>
        /// Leaves the game. The handlers hear SessionEnded with LocalGamerLeft at once, unless the
        /// game had already ended.
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            pendingEvents.Clear();
            if (ended) return;
            ended = true;
            Hub.Leave(this);
            if (SessionEnded != null) SessionEnded(this, new SessionEndedEventArgs(SessionEndReason.LocalGamerLeft));
        }

        internal bool IsDisposed { get { return disposed; } }

        internal List<Session> Members()
        {
            return Hub.Members;
        }

        /// <summary>
        /// This machine's view of a gamer; the same instance each time.
        /// </summary>
        internal NetworkGamer ViewOf(Session member)
        {
            NetworkGamer view;
            if (!views.TryGetValue(member, out view))
            {
                view = new NetworkGamer(member);
                views[member] = view;
            }
            return view;
        }

        internal void OnGamerJoined(Session member)
        {
            NetworkGamer view = ViewOf(member);
            gamers.Add(view);
            pendingEvents.Enqueue(delegate
            {
                if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(view));
            });
        }

        internal void OnGamerLeft(Session member)
        {
            NetworkGamer view = ViewOf(member);
            gamers.Remove(view);
            pendingEvents.Enqueue(delegate
            {
                if (GamerLeft != null) GamerLeft(this, new GamerLeftEventArgs(view));
            });
        }

        internal void OnGameStarted()
        {
            pendingEvents.Enqueue(delegate
            {
                if (GameStarted != null) GameStarted(this, new GameStartedEventArgs());
            });
        }

        internal void OnEnded(SessionEndReason reason)
        {
            ended = true;
            pendingEvents.Enqueue(delegate
            {
                if (SessionEnded != null) SessionEnded(this, new SessionEndedEventArgs(reason));
            });
        }
    }
}
