/*
 * Drives the game through GameHost with scripted pad input while a second Session on the
 * in-process network plays the remote side, so every multiplayer exchange is checked from both
 * ends. Helpers build the remote session, write packets as a NetworkPacketType int followed by
 * fields, and read the game's packets back after pumping the session. Each test sends input to the
 * game, then lets the remote answer, and asserts on screen text, the current section and the saved
 * data. The game must be given frames (host.Send with a wait) between a remote Send and a Read, or
 * the answers are not there yet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Logic.Mode.Arcade.Multiplayer;
using FiringRange2.Sections;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Network;
using Xunit;

namespace FiringRange2.Tests
{
    /// <summary>
    /// Multiplayer through the game's sections, with the test playing the other machine (Player2)
    /// on the in-process network.
    /// </summary>
    public class MultiplayerTests : IDisposable
    {
        /// <summary>
        /// The one remote gamer, shared by every session the tests create, find or join, so the
        /// game always sees the opponent as "Player2".
        /// </summary>
        static readonly ISignedInGamer P2 = new SignedInGamer("Player2", PlayerIndex.Two);

        public void Dispose()
        {
            // Both loops walk ToArray snapshots, so disposing a session cannot disturb the
            // collection being enumerated; this empties the hosted sessions so the next test's
            // Find and quick join see no leftovers.
            foreach (HostedSession hub in HostedSession.Registry.ToArray())
                foreach (Session s in hub.Members.ToArray())
                    s.Dispose();
        }

        /// <summary>
        /// Valid only while a GameHost is running, because it casts the running game's persistent
        /// data.
        /// </summary>
        static ArcadePersistentGameData Data { get { return (ArcadePersistentGameData)GameManager.PersistentData; } }

        /// <summary>The full version at the multiplayer mode menu (Quick join, Host, Find), online.</summary>
        static GameHost AtModeSelect()
        {
            // No save folder is given, and the second argument selects the full version, which
            // multiplayer needs.
            GameHost host = new GameHost(null, true);
            // Start and the wait reach the main menu, Down and A pick Multiplayer, and the second
            // A goes on to the online mode menu; the waits let each section change finish.
            host.Send("Start\nwait 30\nDown\nA\nwait 2\nA\nwait 2");
            // Fails here, not deep inside a test, if the menu script stops landing on the mode
            // menu.
            Assert.IsType<MultiplayerModeSelectSection>(BaseGame.Instance.CurrentGameSection);
            return host;
        }

        /// <summary>Player2 hosts an online game of the game's kind: SMG, day, at that rank.</summary>
        static Session RemoteHosts(int rank = 1000)
        {
            // Fills the properties the game reads from a listed session, so the game treats it as
            // a game of its own kind.
            ISessionProperties props = NetworkInterface.Instance.CreateSessionProperties();
            props[(int)Multiplayer.SessionProperty.SessionType] = (int)Multiplayer.SessionTypes.MultiplayerGameV1;
            props[(int)Multiplayer.SessionProperty.Weapon] = 1;
            props[(int)Multiplayer.SessionProperty.HostRank] = rank;
            props[(int)Multiplayer.SessionProperty.LightSetting] = 0;
            // The session stays open until it is disposed, whether by the test or by Dispose at
            // the end.
            return NetworkInterface.Instance.Create(SessionType.PlayerMatch, new List<ISignedInGamer> { P2 }, 2, 0, props);
        }

        /// <summary>
        /// Fields are written in argument order by runtime type: int, float, and any other value
        /// cast to string, so a field of another type throws. Example: PlayerData, 1100, "Sidearm",
        /// "Standard" writes int, int, string, string, and the game must read it back in that
        /// order.
        /// </summary>
        static void Send(Session s, NetworkPacketType type, params object[] fields)
        {
            IPacketWriter w = s.CreatePacketWriter();
            w.Write((int)type);
            foreach (object f in fields)
            {
                if (f is int) w.Write((int)f);
                else if (f is float) w.Write((float)f);
                else w.Write((string)f);
            }
            // Local gamer 0 is P2; ReliableInOrder keeps the game's view of packets in the order
            // the test sent them.
            s.GetLocalGamer(0).SendData(w, SendDataOptions.ReliableInOrder);
        }

        /// <summary>Raises the remote's events and reads its packets but score updates: the types, and the seed of a StageStart.</summary>
        static List<NetworkPacketType> Read(Session s, out int seed)
        {
            // Update comes first so packets and session events already sent by the game are
            // delivered before the loop drains them.
            s.Update();
            // Stays -1 when no StageStart arrived in this batch.
            seed = -1;
            List<NetworkPacketType> got = new List<NetworkPacketType>();
            IPacketReader r = s.CreatePacketReader();
            INetworkGamer sender;
            while (s.GetLocalGamer(0).IsDataAvailable)
            {
                s.GetLocalGamer(0).ReceiveData(r, out sender);
                NetworkPacketType type = (NetworkPacketType)r.ReadInt32();
                // Only a StageStart's payload is read, for its seed; other packets are kept just
                // by type.
                if (type == NetworkPacketType.StageStart) seed = r.ReadInt32();
                // Score updates are dropped because the game sends them repeatedly during play,
                // and exact sequence asserts would break on their count.
                if (type != NetworkPacketType.ScoreUpdate) got.Add(type);
            }
            return got;
        }

        /// <summary>In the lobby with the remote host: both ready, the remote starts after the countdown and sends the seed once the game has loaded.</summary>
        static void StartStageAsJoiner(GameHost host, Session remote)
        {
            // The game joined here, so the remote answers the lobby with its own player data and
            // readiness before the countdown can start.
            Send(remote, NetworkPacketType.PlayerData, 1100, "Sidearm", "Standard");
            remote.GetLocalGamer(0).IsReady = true;
            Assert.Contains("Stage begins in", host.Send("wait 300"));
            // As joiner the game waits for the remote host to start; the host then picks the seed.
            remote.StartGame();
            Assert.IsType<StageSection>(Run(host, "wait 10"));
            // On reaching the stage the joining game sends its own PlayerData, then StageLoaded,
            // and nothing else.
            Assert.Equal(new[] { NetworkPacketType.PlayerData, NetworkPacketType.StageLoaded }, Read(remote, out _));
            // 1234 is an arbitrary seed; the game must adopt whatever seed the host sends.
            Send(remote, NetworkPacketType.StageStart, 1234);
            host.Send("wait 200");
            Assert.Equal(Multiplayer.MultiplayerStageState.Playing, Data.Multiplayer.StageState);
            Assert.Equal(1234, Data.Multiplayer.RandSeed);
        }

        /// <summary>
        /// Empty search properties; callers take the first result, which is the only open game in
        /// each test that uses it.
        /// </summary>
        static List<IAvailableSession> Find(ISignedInGamer gamer, SessionType type = SessionType.PlayerMatch)
        {
            return NetworkInterface.Instance.Find(type, new List<ISignedInGamer> { gamer }, NetworkInterface.Instance.CreateSessionProperties()).Sessions;
        }

        /// <summary>
        /// Returns the section reached after the script, so one assert can check where the input
        /// led.
        /// </summary>
        static object Run(GameHost host, string commands)
        {
            host.Send(commands);
            return BaseGame.Instance.CurrentGameSection;
        }

        [Fact]
        public void HostPlaysLobbyStageAndResultsAndThePastBattleIsSavedAndListed()
        {
            using (GameHost host = AtModeSelect())
            {
                // From the mode menu Down and A choose Host; the setup screen shows the game type
                // as Public.
                Assert.Contains("> GAME TYPE: Public", host.Send("Down\nA\nwait 2"));
                Assert.Contains("Waiting for players to join...", host.Send("A\nwait 2"));
                // The game's session is the only one open, so the first found session is the
                // game's.
                Session remote = NetworkInterface.Instance.Join(Find(P2)[0]);
                Send(remote, NetworkPacketType.PlayerData, 1100, "Sidearm", "Standard");
                remote.GetLocalGamer(0).IsReady = true;

                // The countdown, then the host starts and loads; the remote loads too and the host sends the seed.
                Assert.Contains("Rank 1100", host.Send("wait 250"));
                host.Send("wait 60");
                Assert.IsType<StageSection>(BaseGame.Instance.CurrentGameSection);
                // As host the game has sent its PlayerData but holds StageStart back until the
                // remote reports StageLoaded.
                Assert.Equal(new[] { NetworkPacketType.PlayerData }, Read(remote, out _));
                Assert.Equal(SessionState.Playing, remote.SessionState);
                Send(remote, NetworkPacketType.StageLoaded);
                host.Send("wait 2");
                Assert.Equal(new[] { NetworkPacketType.StageStart }, Read(remote, out int seed));
                // The seed sent is the one the host game is using, so both sides spawn the same
                // targets.
                Assert.Equal(Data.Multiplayer.RandSeed, seed);

                // The two-minute round, with the opponent's score shown as it comes.
                host.Send("wait 200");
                // A mid-round ScoreUpdate; its first field, 500, is the score shown against the
                // opponent's name.
                Send(remote, NetworkPacketType.ScoreUpdate, 500, 0.5f, 5);
                Assert.Contains("PLAYER2\n  500", host.Send("wait 2"));
                // Waits out the whole round; the game then announces its own end of round.
                host.Send("wait 7200");
                Assert.Equal(new[] { NetworkPacketType.PlayerEndedRound }, Read(remote, out _));
                Send(remote, NetworkPacketType.PlayerEndedRound, 500, 0.5f, 5);
                host.Send("wait 2");
                // StageFinished comes only after both sides have sent PlayerEndedRound.
                Assert.Equal(new[] { NetworkPacketType.StageFinished }, Read(remote, out _));

                // Results, rank change (an expected draw lost: -4), back to the mode menu.
                string results = host.Send("wait 300\nA\nwait 70");
                Assert.Contains("You Lose", results);
                // The game scored 0 against 500, so from rank 1000 it loses 4 points and ends at
                // 996.
                Assert.Contains("Rank Change\n  -4\n  New Rank\n  996", results);
                Assert.IsType<MultiplayerModeSelectSection>(Run(host, "A\nwait 5"));
                Assert.Equal(996, Data.PastBattles.RankPoints);
                Assert.Equal(1, Data.PastBattles.TotalDefeats);
                Assert.Equal("Player2", Data.PastBattles.Battles[0].Opponent);
                // The new rank is written straight to past_battles.xml in the save container, not
                // only held in memory.
                Assert.Contains("rank=\"996\"", File.ReadAllText(Path.Combine(host.SaveFolder, FiringRange2Game.ContainerName, "past_battles.xml")));

                string listed = host.Send("B\nwait 2\nDown\nDown\nA\nwait 2");
                Assert.IsType<PastBattlesSection>(BaseGame.Instance.CurrentGameSection);
                // The listed entry keeps the opponent's rank, 1100, and the score pair, 0 against
                // 500.
                Assert.Contains("PLAYER2 [1100]", listed);
                Assert.Contains("0 - 500", listed);
            }
        }

        [Fact]
        public void FindListsGamesTellsAFailedJoinAndJoinsAnotherAsTheJoiningSide()
        {
            using (GameHost host = AtModeSelect())
            {
                // Two open games: ranks 1000 (default) and 1200.
                Session stays = RemoteHosts(), leaves = RemoteHosts(1200);
                string found = host.Send("Down\nDown\nA\nwait 2");
                Assert.Contains("01.PLAYER2", found);
                Assert.Contains("Rank 1200", found);

                // Closing this game after it was listed leaves a stale entry, so choosing it shows
                // the failure message.
                leaves.Dispose();
                Assert.Contains("Could not join the game.", host.Send("Down\nA\nwait 2"));
                // Start searches again; the remaining game is first in the new list.
                Assert.Contains("01.PLAYER2", host.Send("Start\nwait 2"));
                Assert.Contains("Waiting for players to be ready...", host.Send("A\nwait 2"));
                // As joiner the game is not the host, so it waits for the remote to start the
                // stage.
                Assert.False(Data.Multiplayer.IsHost);
                StartStageAsJoiner(host, stays);
            }
        }

        [Fact]
        public void QuickJoinHostsWhenNoGameIsOpenElseJoinsTheClosestRank()
        {
            using (GameHost host = AtModeSelect())
            {
                // No game is open, so quick join hosts a new one instead of joining.
                Assert.Contains("Waiting for players to join...", host.Send("A\nwait 3"));
                Assert.True(Data.Multiplayer.IsHost);
                // The hosted session advertises the default rank, 1000.
                Assert.Equal(1000, HostedSession.Registry[0].Properties[(int)Multiplayer.SessionProperty.HostRank]);

                Assert.Contains("Do you want to leave the lobby?", host.Send("B\nwait 2"));
                Assert.IsType<MultiplayerModeSelectSection>(Run(host, "A\nwait 2"));
                // Confirming the leave closes the game's hosted session.
                Assert.Empty(HostedSession.Registry);

                // The game's rank is 1000: the distances are 300 and 100, so quick join must take
                // the rank 900 game.
                Session far = RemoteHosts(1300), near = RemoteHosts(900);
                host.Send("A\nwait 3");
                Assert.IsType<MultiplayerLobbySection>(BaseGame.Instance.CurrentGameSection);
                // Only the closer game gained a member; the farther one still has just its host.
                Assert.Equal(new[] { 1, 2 }, new[] { far.AllGamersCount, near.AllGamersCount });
            }
        }

        [Fact]
        public void AnAcceptedInviteJoinsThroughTheJoinGameSection()
        {
            // Only this game hears the invite, not the games of earlier tests in this process.
            typeof(Multiplayer).GetField("OnInviteAccepted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Clears the network interface's stored invite handler too, for the same reason.
            typeof(NetworkInterface).GetField("inviteAccepted", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(NetworkInterface.Instance, null);
            using (GameHost host = new GameHost(null, true))
            {
                // Waits only for the main menu; the invite has to work from outside the
                // multiplayer menus.
                host.Send("Start\nwait 30");
                Session inviter = RemoteHosts();
                NetworkInterface.Instance.AcceptInvite(inviter);
                // Accepting the invite queues the join section at once, before any frame runs.
                Assert.IsType<MultiplayerJoinGameSection>(BaseGame.Instance.NextGameSection);
                Assert.Contains("PLAYER2", host.Send("wait 2"));
                Assert.IsType<MultiplayerLobbySection>(BaseGame.Instance.CurrentGameSection);
                // The invited game has joined the inviter's session.
                Assert.Equal(2, inviter.AllGamersCount);
            }
        }

        [Fact]
        public void LeavingABattleOrItsHostLeavingCostsTenPointsOnce()
        {
            using (GameHost host = AtModeSelect())
            {
                // The only open game is at rank 1000, so quick join joins it and the stage starts
                // with the game as joiner.
                StartStageAsJoiner(host, JoinedByQuickJoin(host));
                Assert.Contains("Exit the stage?", host.Send("Start\nwait 2\nDown\nA\nwait 2"));
                // Leaving from the pause menu costs 10: 1000 becomes 990.
                Assert.Contains("Rank Points\n  990", host.Send("A\nwait 5"));

                Session remote = JoinedByQuickJoin(host);
                StartStageAsJoiner(host, remote);
                // The remote is the host here, so disposing it drops the game's stage mid-round.
                remote.Dispose();
                string screen = host.Send("wait 5");
                Assert.Contains("[Disconnected]", screen);
                // The host's leaving costs another 10 (990 to 980), applied once and not also as a
                // lost battle.
                Assert.Contains("Rank Points\n  980", screen);
                Assert.Equal(980, Data.PastBattles.RankPoints);
            }
        }

        /// <summary>
        /// The mode menu cursor is on Quick join, so A joins the single open game; a count of 2
        /// proves the join happened.
        /// </summary>
        static Session JoinedByQuickJoin(GameHost host)
        {
            Session remote = RemoteHosts();
            host.Send("A\nwait 3");
            Assert.Equal(2, remote.AllGamersCount);
            return remote;
        }

    }
}
