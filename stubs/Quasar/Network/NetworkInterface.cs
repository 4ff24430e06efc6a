// Stand-in for the network interface: hosts, finds and joins games in one in-process registry; invites come only from tests.
using System;
using System.Collections.Generic;
using Quasar.GameUtils.Game;

namespace Quasar.GameUtils.Network
{
    public partial class NetworkInterface
    {
        static readonly NetworkInterface instance = new NetworkInterface();

        Action<object, InviteAcceptedArgs> inviteAccepted;
        HostedSession invitedTo;

        public static NetworkInterface Instance { get { return instance; } }

        public ISessionProperties CreateSessionProperties()
        {
            return new SessionProperties();
        }

        /// <summary>
        /// Hosts a new game, listed in the registry until the host leaves.
        /// </summary>
        public Session Create(SessionType type, IEnumerable<ISignedInGamer> localGamers, int maxGamers, int privateGamerSlots, ISessionProperties properties)
        {
            HostedSession hub = new HostedSession(type, maxGamers, privateGamerSlots, new SessionProperties((SessionProperties)properties));
            HostedSession.Registry.Add(hub);
            // Only the first local gamer joins in this stub; XNA's NetworkSession adds every local
            // gamer it is given.
            hub.Host = hub.Add(First(localGamers), false);
            return hub.Host;
        }

        /// <summary>
        /// Lists the games of that type in the lobby whose properties match every property set in
        /// the filter.
        /// </summary>
        public IAvailableSessionCollection Find(SessionType type, IEnumerable<ISignedInGamer> localGamers, ISessionProperties searchProperties)
        {
            ISignedInGamer gamer = First(localGamers);
            AvailableSessionCollection found = new AvailableSessionCollection();
            foreach (HostedSession hub in HostedSession.Registry)
            {
                if (hub.Type == type && hub.State == SessionState.Lobby && hub.Properties.Matches((SessionProperties)searchProperties))
                {
                    found.Sessions.Add(new AvailableSession(hub, gamer));
                }
            }
            return found;
        }

        public Session Join(IAvailableSession session)
        {
            AvailableSession available = (AvailableSession)session;
            return available.Hub.Join(available.Gamer, false);
        }

        /// <summary>
        /// Joins the game of the last accepted invite, taking a private slot if one is open.
        /// </summary>
        public Session JoinInvited(IEnumerable<ISignedInGamer> localGamers)
        {
            HostedSession hub = invitedTo;
            invitedTo = null;
            if (hub == null) throw new NetworkSessionJoinException(SessionJoinError.NotFound);
            return hub.Join(First(localGamers), true);
        }

        /// <summary>
        /// No game here has a network address, so none is ever found this way.
        /// </summary>
        public Session JoinByAddress(IEnumerable<ISignedInGamer> localGamers, string address)
        {
            throw new NetworkSessionJoinException(SessionJoinError.NotFound);
        }

        public void RegisterInviteAccepted(Action<object, InviteAcceptedArgs> handler)
        {
            inviteAccepted += handler;
        }

        /// <summary>
        /// Test hook: Player1 accepts an invite to the game that inviter is in; the handlers given
        /// to RegisterInviteAccepted hear it at once.
        /// </summary>
        internal void AcceptInvite(Session inviter)
        {
            invitedTo = inviter.Hub;
            if (inviteAccepted != null) inviteAccepted(this, new InviteAcceptedArgs(SignedInGamer.Player1));
        }

        static ISignedInGamer First(IEnumerable<ISignedInGamer> localGamers)
        {
            foreach (ISignedInGamer gamer in localGamers)
            {
                return gamer;
            }
            throw new ArgumentException("No local gamer given.", "localGamers");
        }
    }

    public partial interface ISessionProperties
    {
        int? this[int index] { get; set; }
    }

    internal class SessionProperties : ISessionProperties
    {
        readonly Dictionary<int, int> values;

        internal SessionProperties()
        {
            values = new Dictionary<int, int>();
        }

        internal SessionProperties(SessionProperties copy)
        {
            values = new Dictionary<int, int>(copy.values);
        }

        public int? this[int index]
        {
            get
            {
                int value;
                if (values.TryGetValue(index, out value)) return value;
                return null;
            }
            set
            {
                if (value.HasValue) values[index] = value.Value;
                else values.Remove(index);
            }
        }

        internal bool Matches(SessionProperties filter)
        {
            foreach (KeyValuePair<int, int> pair in filter.values)
            {
                if (this[pair.Key] != pair.Value) return false;
            }
            return true;
        }
    }

    public partial interface IAvailableSession
    {
        ISessionProperties SessionProperties { get; }
        string HostGamertag { get; }
        int CurrentGamerCount { get; }
        int OpenPublicGamerSlots { get; }
        int OpenPrivateGamerSlots { get; }
        bool IsAverageRoundtripTimeAvailable { get; }
        TimeSpan AverageRoundtripTime { get; }
    }

    /// <summary>
    /// A found game, remembering who searched so that Join joins with that gamer.
    /// </summary>
    internal class AvailableSession : IAvailableSession
    {
        internal readonly HostedSession Hub;
        internal readonly ISignedInGamer Gamer;

        internal AvailableSession(HostedSession hub, ISignedInGamer gamer)
        {
            Hub = hub;
            Gamer = gamer;
        }

        public ISessionProperties SessionProperties { get { return Hub.Properties; } }
        public string HostGamertag { get { return Hub.Host.LocalGamer.OwnGamer.Gamertag; } }
        public int CurrentGamerCount { get { return Hub.Members.Count; } }
        public int OpenPublicGamerSlots { get { return Hub.OpenPublicSlots; } }
        public int OpenPrivateGamerSlots { get { return Hub.OpenPrivateSlots; } }
        public bool IsAverageRoundtripTimeAvailable { get { return true; } }
        /// <summary>
        /// Round-trip time is always reported as available and zero in this stub; over a real XNA
        /// network it is measured and is not available until measured.
        /// </summary>
        public TimeSpan AverageRoundtripTime { get { return TimeSpan.Zero; } }
    }

    public partial interface IAvailableSessionCollection
    {
        List<IAvailableSession> Sessions { get; }
    }

    internal class AvailableSessionCollection : IAvailableSessionCollection
    {
        readonly List<IAvailableSession> sessions = new List<IAvailableSession>();

        public List<IAvailableSession> Sessions { get { return sessions; } }
    }

    public partial class NetworkSessionJoinException
    {
        public NetworkSessionJoinException(SessionJoinError joinError) : base("Cannot join the session: " + joinError + ".")
        {
            JoinError = joinError;
        }

        public SessionJoinError JoinError { get; private set; }
    }

    public partial class InviteAcceptedArgs
    {
        public InviteAcceptedArgs(ISignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public ISignedInGamer Gamer { get; private set; }
    }

    public partial class SessionEndedEventArgs
    {
        public SessionEndedEventArgs(SessionEndReason endReason)
        {
            EndReason = endReason;
        }

        public SessionEndReason EndReason { get; private set; }
    }

    public partial class GamerJoinedEventArgs
    {
        public GamerJoinedEventArgs(INetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public INetworkGamer Gamer { get; private set; }
    }

    public partial class GamerLeftEventArgs
    {
        public GamerLeftEventArgs(INetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public INetworkGamer Gamer { get; private set; }
    }
}
