/*
 * Runs one two-player networked match, from creating, finding or joining a session, through the
 * lobby, loading and playing stages, to recording the result. Session events (gamer joined, game
 * started, gamer left, session ended) move stageState and raise OnBeginLoad and OnSessionEnd,
 * while Update pumps the session and hands each incoming packet to its Process method. On the
 * host, Update starts the stage once every gamer has reported loaded, and StartStage raises
 * OnBeginStage. Scores for both sides live in two PlayerStageData objects; once both sides have
 * ended the round, results go into persistent rank, battle history and awards. Reset and Dispose
 * tear the session down; only Dispose also drops OnSessionEnd subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FiringRange2.Logic.Stage;
using static FiringRange2.Logic.Stage.Weapon;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Network;
using Quasar.GameUtils.Sections;
using Quasar.Global;

namespace FiringRange2.Logic.Mode.Arcade.Multiplayer
{
	class Multiplayer : IDisposable
	{
		public event Action OnBeginLoad;

		public event Action OnBeginStage;

		public event Action<SessionEndReason> OnSessionEnd;

		/// <summary>
		/// These values are stored in the SessionType session property; joins and searches here
		/// accept only MultiplayerGameV1, so sessions advertising any other value are filtered out
		/// or rejected.
		/// </summary>
		public enum SessionTypes { P2PShare = 1, MultiplayerGameV1 = 2 };
		public enum MultiplayerStageState { Lobby, Loading, Playing, Finished }
		public enum HostMode { Public, Private }
		/// <summary>
		/// Members are cast to int and used as indexes into session property collections, so their
		/// order fixes the slots: SessionType 0, Weapon 1, HostRank 2, LightSetting 3.
		/// </summary>
		public enum SessionProperty { SessionType, Weapon, HostRank, LightSetting }

		PlayerData ownData;
		PlayerData opponentData;
		PlayerStageData ownStageData = new PlayerStageData();
		PlayerStageData opponentStageData = new PlayerStageData();

		public PlayerStageData OwnStageData { get { return ownStageData; } }

		public PlayerStageData OpponentStageData { get { return opponentStageData; } }

		public PlayerData OwnData { get { return ownData; } }

		public PlayerData OpponentData { get { return opponentData; } }

		/// <summary>
		/// Both getters read the live session properties, so they throw a NullReferenceException
		/// when no session exists.
		/// </summary>
		public WeaponTypes WeaponType { get { return (WeaponTypes)session.SessionProperties[(int)SessionProperty.Weapon].Value; } }
		public ArcadePersistentGameData.LightSettings LightSetting { get { return (ArcadePersistentGameData.LightSettings)session.SessionProperties[(int)SessionProperty.LightSetting].Value; } }

		int randSeed;
		public int RandSeed { get { return randSeed; } }

		public bool Active { get { return session != null; } }

		SessionType sessionType;
		public SessionType SessionType { get { return sessionType; } }

		/// <summary>
		/// Reports Ended whenever there is no session, so callers need not check Active first.
		/// </summary>
		public SessionState SessionState { get { return Active ? session.SessionState : SessionState.Ended; } }

		Session session;

		/// <summary>
		/// Counts every gamer, local included; Update compares it with readyPlayers to decide when
		/// all gamers have loaded.
		/// </summary>
		public int PlayerNumber { get { if (!Active) return 0; return session.AllGamersCount; } }

		public bool EveryoneReady { get { return session != null && session.IsEveryoneReady; } }

		public bool IsHost { get { return session != null && session.IsHost; } }

		public bool InLobby { get { return session != null && session.SessionState == SessionState.Lobby; } }

		public MultiplayerStageState StageState { get { return stageState; } }

		/// <summary>
		/// Only local gamer 0 is used, matching the single signed-in gamer passed in on every
		/// create and join.
		/// </summary>
		public ILocalNetworkGamer LocalGamer { get { return session.GetLocalGamer(0); } }

		public INetworkGamer GetNetworkGamer(int index) { return session.GetGamer(index); }

		/// <summary>
		/// Gamers that reported their stage loaded; cleared on game start and on dispose, and the
		/// duplicate check in addReadyPlayer keeps a repeated report from pushing the count past
		/// PlayerNumber.
		/// </summary>
		List<INetworkGamer> readyPlayers = new List<INetworkGamer>();

		public void addReadyPlayer(INetworkGamer g) { if (!readyPlayers.Contains(g)) readyPlayers.Add(g); }

		MultiplayerStageState stageState;

		/// <summary>
		/// Static, so every instance shares the reader and writer; hookEvents replaces them with
		/// those of the newest session.
		/// </summary>
		protected static IPacketWriter packetWriter;
		protected static IPacketReader packetReader;

		public IPacketWriter PacketWriter { get { return packetWriter; } }
		public IPacketReader PacketReader { get { return packetReader; } }

		/// <summary>
		/// Set by hookEvents and cleared by Dispose, so Update does nothing until a session exists
		/// and its events are wired.
		/// </summary>
		bool enableUpdates;
		ArcadePersistentGameData persistentData;

		public Stage.Stage Stage
		{
			get
			{
				ArcadeGameData gd = GameManager.CurrentGame as ArcadeGameData;
				if(gd != null)
				{
					return gd.Stage;
				}
				return null;
			}
		}

		public Multiplayer(ArcadePersistentGameData pgd, SessionType sessionType)
		{
			this.persistentData = pgd;
			this.sessionType = sessionType;
		}

		/// <summary>
		/// Non-host callers return without effect; stageState only moves to Loading in gameStarted,
		/// the handler for the session's GameStarted event.
		/// </summary>
		public void BeginLoad()
		{
			if (!session.IsHost) return;

			session.StartGame();
		}

		/// <summary>
		/// Static registration that forwards accepted invites to OnInviteAccepted, independent of
		/// any Multiplayer instance.
		/// </summary>
		public static void SetupInvites()
		{
			NetworkInterface.Instance.RegisterInviteAccepted(new Action<object, InviteAcceptedArgs>(InviteAccepted));
		}

		public static event Action<ISignedInGamer> OnInviteAccepted;

		static void InviteAccepted(object sender, InviteAcceptedArgs args)
		{
			if(Multiplayer.OnInviteAccepted != null) Multiplayer.OnInviteAccepted(args.Gamer);
		}

		/// <summary>
		/// Joins with the one gamer at Setup.PlayerIndex. On failure it returns false with error
		/// set to the exception's JoinError, to Unknown for any other join exception, or left as
		/// Error when the session type does not match or a later step throws; the session is then
		/// disposed and nulled so Active is false again.
		/// </summary>
		public bool JoinInvited(out SessionJoinError error)
		{
			error = SessionJoinError.Error;
			List<ISignedInGamer> localGamers = new List<ISignedInGamer>();
			localGamers.Add(PlatformInterface.Instance.GetGamer(persistentData.Setup.PlayerIndex));

			// The outer try covers the type check and JoinedSession, so a failure after the
			// session exists still disposes it.
			try
			{
				try
				{
					session = NetworkInterface.Instance.JoinInvited(localGamers);
				}
				catch (NetworkSessionJoinException e)
				{
					error = e.JoinError;
					return false;
				}
				catch (Exception)
				{
					error = SessionJoinError.Unknown;
					return false;
				}

				if (session.SessionProperties[(int)SessionProperty.SessionType].Value != (int)SessionTypes.MultiplayerGameV1)
				{
					session.Dispose();
					session = null;
					return false;
				}

				JoinedSession();

				return true;
			}
			catch (Exception)
			{
				if (session != null) session.Dispose();

				session = null;
				return false;
			}
		}

		/// <summary>
		/// Same flow and error mapping as JoinInvited, but the session is reached by address.
		/// </summary>
		public bool JoinAddress(String address, out SessionJoinError error)
		{
			error = SessionJoinError.Error;
			List<ISignedInGamer> localGamers = new List<ISignedInGamer>();
			localGamers.Add(PlatformInterface.Instance.GetGamer(persistentData.Setup.PlayerIndex));

			try
			{
				try
				{
					session = NetworkInterface.Instance.JoinByAddress(localGamers, address);
				}
				catch (NetworkSessionJoinException e)
				{
					error = e.JoinError;
					return false;
				}
				catch (Exception)
				{
					error = SessionJoinError.Unknown;
					return false;
				}

				if (session.SessionProperties[(int)SessionProperty.SessionType].Value != (int)SessionTypes.MultiplayerGameV1)
				{
					session.Dispose();
					session = null;
					return false;
				}

				JoinedSession();

				return true;
			}
			catch (Exception)
			{
				if (session != null) session.Dispose();

				session = null;
				return false;
			}
		}

		/// <summary>
		/// Searches sessions of this instance's sessionType whose SessionType property is
		/// MultiplayerGameV1; any exception yields null, which QuickJoin treats like finding
		/// nothing.
		/// </summary>
		public IAvailableSessionCollection FindGames()
		{
			List<ISignedInGamer> localGamers = new List<ISignedInGamer>();
			localGamers.Add(PlatformInterface.Instance.GetGamer(persistentData.Setup.PlayerIndex));

			ISessionProperties filters = NetworkInterface.Instance.CreateSessionProperties();
			filters[(int)SessionProperty.SessionType] = (int)SessionTypes.MultiplayerGameV1;

			try
			{
				return NetworkInterface.Instance.Find(this.sessionType, localGamers, filters);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// These three fields record how far the last QuickJoin got: its phase, failed join
		/// attempts and the number of candidate sessions.
		/// </summary>
		public enum QuickJoinStates { SearchingGames, TryingToJoin, CreatingGame }
		QuickJoinStates quickJoinState = QuickJoinStates.SearchingGames;
		public QuickJoinStates QuickJoinState { get { return this.quickJoinState; } }

		int quickJoinAttempts = 0;
		public int QuickJoinAttempts { get { return this.quickJoinAttempts; } }

		int quickJoinFoundGames = 0;
		public int QuickJoinFoundGames { get { return this.quickJoinFoundGames; } }

		/// <summary>
		/// Returns false at once when a session already exists. Otherwise it tries found sessions
		/// in sorted order and, if none can be joined, hosts a public game with a random weapon and
		/// light setting, returning SetupMultiplayer's result.
		/// </summary>
		public bool QuickJoin()
		{
			if (session != null) return false;

			this.quickJoinState = QuickJoinStates.SearchingGames;
			this.quickJoinAttempts = 0;

			IAvailableSessionCollection sessions = FindGames();

			if (sessions != null)
			{
				// Keeps only sessions with at least one open public slot.
				List<IAvailableSession> possibleSessions = new List<IAvailableSession>(from ans in sessions.Sessions where ans.OpenPublicGamerSlots >= 1 select ans);

				// Orders first by how close the host's rank is to our own rank points: with our
				// rank 1200, hosts at 1100 and 1400 give differences 100 and 200, so the 1100 host
				// is tried first. A session without a HostRank value counts as its default.
				possibleSessions.Sort(delegate(IAvailableSession ans1, IAvailableSession ans2)
				{
					int diff = this.persistentData.PastBattles.RankPoints;

					int avgStart1 = ans1.SessionProperties[(int)SessionProperty.HostRank].GetValueOrDefault();
					int avgStart2 = ans2.SessionProperties[(int)SessionProperty.HostRank].GetValueOrDefault();

					int avgDiff1 = Math.Abs(avgStart1 - diff);
					int avgDiff2 = Math.Abs(avgStart2 - diff);

					int ret = 0;
					ret = avgDiff1.CompareTo(avgDiff2);
					if (ret != 0)
						return ret;

					//Note: Order reversed for faster pings
					ret = ans2.IsAverageRoundtripTimeAvailable.CompareTo(ans1.IsAverageRoundtripTimeAvailable);
					if (ret != 0)
						return ret;

					// Among sessions tied on rank and on ping availability, the lower average
					// round trip comes first.
					return ans1.AverageRoundtripTime.CompareTo(ans2.AverageRoundtripTime);
				});

				this.quickJoinFoundGames = possibleSessions.Count;

				this.quickJoinState = QuickJoinStates.TryingToJoin;

				// The first successful join ends the loop; each failed join adds one to
				// quickJoinAttempts.
				foreach (IAvailableSession ans in possibleSessions)
				{
					try
					{
						session = NetworkInterface.Instance.Join(ans);
					}
					catch (Exception)
					{
						if (session != null) session.Dispose();

						session = null;
					}

					if (session != null)
					{
						break;
					}
					this.quickJoinAttempts++;
				}
			}

			if (session != null)
			{
				JoinedSession();
				return true;
			}

			this.quickJoinState = QuickJoinStates.CreatingGame;

			//Generate random options
			WeaponTypes weaponType = (WeaponTypes)GameMath.Random.Next(4);

			// Day is paired with 1 and Night with 0.25 in the list passed to RandomSelect.
			List<KeyValuePair<float, ArcadePersistentGameData.LightSettings>> lightSettings = new List<KeyValuePair<float, ArcadePersistentGameData.LightSettings>>();
			lightSettings.Add(new KeyValuePair<float,ArcadePersistentGameData.LightSettings>(1, ArcadePersistentGameData.LightSettings.Day));
			lightSettings.Add(new KeyValuePair<float,ArcadePersistentGameData.LightSettings>(.25f, ArcadePersistentGameData.LightSettings.Night));
			ArcadePersistentGameData.LightSettings lightSetting = GameMath.Random.RandomSelect<ArcadePersistentGameData.LightSettings>(lightSettings);
			return SetupMultiplayer(HostMode.Public, weaponType, lightSetting);
		}

		/// <summary>
		/// Refuses when a session already exists. Errors map as in JoinInvited, but the session
		/// type is not checked here, since sessions from FindGames are already filtered by it.
		/// </summary>
		public bool TryJoin(IAvailableSession ans, out SessionJoinError errorCause)
		{
			errorCause = SessionJoinError.Error;
			if (session != null) return false;

			try
			{
				session = NetworkInterface.Instance.Join(ans);
			}
			catch (NetworkSessionJoinException e)
			{
				errorCause = e.JoinError;
				return false;
			}
			catch (Exception)
			{
				errorCause = SessionJoinError.Unknown;
				return false;
			}

			if (session != null)
				JoinedSession();

			return session != null;
		}

		/// <summary>
		/// Adopts the host's weapon and light setting from the session properties, and builds our
		/// PlayerData from the weapon and skin currently selected in that weapon's category.
		/// hookEvents must run before SendPlayerData because it creates the packet writer the send
		/// uses.
		/// </summary>
		private void JoinedSession()
		{
			WeaponTypes weaponType = (WeaponTypes)session.SessionProperties[(int)SessionProperty.Weapon].Value;
			persistentData.LightSetting = (ArcadePersistentGameData.LightSettings)session.SessionProperties[(int)SessionProperty.LightSetting].Value;

			ownData = new PlayerData(
				this.persistentData.PastBattles.RankPoints,
				this.persistentData.UnlockData.GetWeaponCategory(weaponType).CurrentWeapon.Name,
				this.persistentData.UnlockData.GetWeaponCategory(weaponType).CurrentWeapon.CurrentSkin.Name,
				LocalGamer);

			hookEvents();

			SendPlayerData();

			stageState = MultiplayerStageState.Lobby;
		}

		/// <summary>
		/// Creates a session for two gamers; Private reserves one of the two slots as private.
		/// HostRank publishes our rank for QuickJoin's sort. No player data is broadcast here: the
		/// host sends it to each newcomer from gamerJoined.
		/// </summary>
		public bool SetupMultiplayer(HostMode hostMode, WeaponTypes weaponType, ArcadePersistentGameData.LightSettings lightSetting)
		{
			ISessionProperties properties = NetworkInterface.Instance.CreateSessionProperties();
			properties[(int)SessionProperty.SessionType] = (int)SessionTypes.MultiplayerGameV1;
			properties[(int)SessionProperty.Weapon] = (int)weaponType;
			properties[(int)SessionProperty.HostRank] = this.persistentData.PastBattles.RankPoints;
			properties[(int)SessionProperty.LightSetting] = (int)lightSetting;
			this.persistentData.LightSetting = lightSetting;

			List<ISignedInGamer> localGamers = new List<ISignedInGamer>();
			localGamers.Add(PlatformInterface.Instance.GetGamer(persistentData.Setup.PlayerIndex));

			int privateGamerSlots = 0;
			switch (hostMode)
			{
				case HostMode.Private:
					privateGamerSlots = 1;
					break;
				case HostMode.Public:
				default:
					privateGamerSlots = 0;
					break;
			}

			try
			{
				this.session = NetworkInterface.Instance.Create( this.sessionType, localGamers, 2, privateGamerSlots, properties);
			}
			catch (Exception)
			{
				return false;
			}

			ownData = new PlayerData(
				this.persistentData.PastBattles.RankPoints,
				this.persistentData.UnlockData.GetWeaponCategory(weaponType).CurrentWeapon.Name,
				this.persistentData.UnlockData.GetWeaponCategory(weaponType).CurrentWeapon.CurrentSkin.Name,
				LocalGamer);

			hookEvents();

			stageState = MultiplayerStageState.Lobby;
			return true;
		}

		/// <summary>
		/// Acts only in Loading, so the repeated calls from Update start the stage once.
		/// OnBeginStage fires before the state becomes Playing, and only the host broadcasts the
		/// seed.
		/// </summary>
		public void StartStage(int randSeed)
		{
			if (this.stageState != MultiplayerStageState.Loading) return;

			this.randSeed = randSeed;

			if (this.OnBeginStage != null) OnBeginStage();

			if(this.IsHost)
			{
				StageStartPacket ssp = new StageStartPacket(randSeed);
				ssp.Send(this, this.LocalGamer);
			}

			this.stageState = MultiplayerStageState.Playing;
		}

		/// <summary>
		/// Only the host sends the finish packet and records the battle here; the other side
		/// records it in ReceivedStageFinish.
		/// </summary>
		public void StageFinished()
		{
			if (!this.IsHost) return;

			StageFinishedPacket sfp = new StageFinishedPacket();
			sfp.Send(this, this.LocalGamer);
			this.stageState = MultiplayerStageState.Finished;

			BattleEnded();
		}

		public INetworkGamer GetGamer(byte networkId)
		{
			return session.FindGamerById(networkId);
		}

		/// <summary>
		/// session.Update can raise events whose handlers call Reset and null the session, so it is
		/// checked again before reading packets. All waiting packets are drained each call, and in
		/// the Loading state the host starts the stage with a fresh random seed once readyPlayers
		/// matches PlayerNumber.
		/// </summary>
		public void Update()
		{
			if (!enableUpdates) return;

			session.Update();
			if (session == null)
				return;

			while (LocalGamer.IsDataAvailable)
			{
				Packet packet = Packet.Receive(this, LocalGamer);
				if (packet != null)
					packet.Process(this);
			}

			if (session.SessionState == SessionState.Playing)
			{
				if (this.stageState == MultiplayerStageState.Loading)
				{
					if (!IsHost) return;

					if (this.readyPlayers.Count == this.PlayerNumber)
					{
						this.StartStage(GameMath.Random.Next());
					}
				}
			}
		}

		/// <summary>
		/// Creates the packet reader and writer for this session and subscribes the four session
		/// handlers before enabling Update.
		/// </summary>
		private void hookEvents()
		{
			packetReader = session.CreatePacketReader();
			packetWriter = session.CreatePacketWriter();
			session.GamerJoined += new Action<object, GamerJoinedEventArgs>(gamerJoined);
			session.GameStarted += new Action<object, GameStartedEventArgs>(gameStarted);
			session.GamerLeft += new Action<object, GamerLeftEventArgs>(gamerLeft);
			session.SessionEnded += new Action<object, SessionEndedEventArgs>(sessionEnded);

			enableUpdates = true;
		}

		/// <summary>
		/// OnSessionEnd is not raised when the local gamer left. Exceptions switch the game to an
		/// ExceptionSection rather than escaping into the session's event dispatch.
		/// </summary>
		void sessionEnded(object sender, SessionEndedEventArgs args)
		{
			try
			{
				if (args.EndReason != SessionEndReason.LocalGamerLeft)
				{
					if (OnSessionEnd != null) OnSessionEnd(args.EndReason);
				}

				// Reset counts a forfeit when the stage was playing.
				Reset();
			}
			catch (Exception e)
			{
				BaseGame.Instance.NextGameSection = new ExceptionSection(e);
			}
		}

		/// <summary>
		/// Sends our PlayerData directly to the gamer that just joined.
		/// </summary>
		void gamerJoined(object sender, GamerJoinedEventArgs e)
		{
			try
			{
				SendPlayerData(e.Gamer);
			}
			catch (Exception ex)
			{
				BaseGame.Instance.NextGameSection = new ExceptionSection(ex);
			}
		}

		/// <summary>
		/// Clears load reports from any previous stage before entering Loading, so stale entries
		/// cannot satisfy the ready count.
		/// </summary>
		void gameStarted(object sender, GameStartedEventArgs e)
		{
			try
			{
				this.readyPlayers.Clear();
				this.stageState = MultiplayerStageState.Loading;
				if (this.OnBeginLoad != null) OnBeginLoad();
			}
			catch (Exception ex)
			{
				BaseGame.Instance.NextGameSection = new ExceptionSection(ex);
			}
		}

		/// <summary>
		/// In the Lobby a departure only clears the gamer's Tag. From Loading onward the host
		/// treats a non-host leaving as RemoteGamerLeft, which runs Reset and counts a forfeit if
		/// the stage was playing.
		/// </summary>
		void gamerLeft(object sender, GamerLeftEventArgs e)
		{
			try
			{
				switch (stageState)
				{
					case MultiplayerStageState.Loading:
					case MultiplayerStageState.Playing:
					case MultiplayerStageState.Finished:
						if (IsHost)
						{
							if(e.Gamer.IsHost == false)
								sessionEnded(null, new SessionEndedEventArgs(SessionEndReason.RemoteGamerLeft));
						}

						break;
				}
				e.Gamer.Tag = null;
			}
			catch (Exception ex)
			{
				BaseGame.Instance.NextGameSection = new ExceptionSection(ex);
			}
		}

		/// <summary>
		/// The host counts itself directly; a client reports to the host, and the host adds that
		/// gamer on receipt.
		/// </summary>
		public void SendStageLoaded()
		{
			if (IsHost)
			{
				addReadyPlayer(this.LocalGamer);

			}
			else
			{
				StageLoadedPacket slp = new StageLoadedPacket();
				slp.Send(this, LocalGamer, session.Host);
			}
		}

		public void SendPlayerData()
		{
			PlayerDataPacket pdp = new PlayerDataPacket(this, ownData);
			pdp.Send(this, LocalGamer);
		}

		public void SendPlayerData(INetworkGamer gamer)
		{
			PlayerDataPacket pdp = new PlayerDataPacket(this, ownData);
			pdp.Send(this, LocalGamer, gamer);
		}

		public void SendPartyInvites()
		{
			try
			{
				if (!PlatformInterface.Instance.IsGuideVisible)
					LocalGamer.SendPartyInvites();
			}
			catch (Exception) { }
		}

		public void SetOpponentData(PlayerData data)
		{
			this.opponentData = data;
		}

		public void ReceivedStageFinish()
		{
			this.stageState = MultiplayerStageState.Finished;

			this.BattleEnded();
		}

		/// <summary>
		/// The rank update gets the sign of CompareTo: positive for a win, zero for a draw,
		/// negative for a loss. The pro award checks rank points after this update, so the battle
		/// that crosses 2000 unlocks it.
		/// </summary>
		void BattleEnded()
		{
			int ownScore = ownStageData.Score;
			int oppScore = opponentStageData.Score;

			this.persistentData.PastBattles.UpdateRank(this.opponentData.RankPoints, ownScore.CompareTo(oppScore));

			this.persistentData.PastBattles.AddPastBattle(new PastBattles.PastBattleEntry(
				System.DateTime.Now,
				this.opponentData.Gamer.Gamer.Gamertag,
				this.opponentData.RankPoints,
				ownScore,
				oppScore,
				this.WeaponType,
				this.LightSetting));

			Quasar.GameUtils.Awards.AwardManager.Instance.IncAwardProgress(this.persistentData.Setup.PlayerIndex, "contender");
			Quasar.GameUtils.Awards.AwardManager.Instance.IncAwardProgress(this.persistentData.Setup.PlayerIndex, "addict");
			Quasar.GameUtils.Awards.AwardManager.Instance.UnlockAward(this.persistentData.Setup.PlayerIndex, "green_as_a_newbie");

			if (ownScore > oppScore)
			{
				Quasar.GameUtils.Awards.AwardManager.Instance.UnlockAward(this.persistentData.Setup.PlayerIndex, "young_promise");
				Quasar.GameUtils.Awards.AwardManager.Instance.IncAwardProgress(this.persistentData.Setup.PlayerIndex, "winstreak");
			}

			if (this.persistentData.PastBattles.RankPoints >= 2000)
			{
				Quasar.GameUtils.Awards.AwardManager.Instance.UnlockAward(this.persistentData.Setup.PlayerIndex, "pro");
			}
		}

		/// <summary>
		/// Accuracy is hits over shots, or 0 with no shots fired: 6 hits from 8 shots gives 0.75.
		/// </summary>
		public void SendScoreUpdate(TargetManager targetManager)
		{
			if (session == null)
				return;

			float ac;
			if (targetManager.ShotsFired > 0)
			{
				ac = (float)targetManager.TargetsHit / (float)targetManager.ShotsFired;
			}
			else
			{
				ac = 0;
			}

			ScoreUpdatePacket packet = ScoreUpdatePacket.GetPacket(targetManager.RoundScore, ac, targetManager.TargetsHit);
			packet.Send(this, LocalGamer);
		}

		/// <summary>
		/// Returns the last non-local gamer found, or null when every gamer is local.
		/// </summary>
		public INetworkGamer GetOpponent()
		{
			INetworkGamer ret = null;
			int gamers = session.AllGamersCount;
			for (int i = 0; i < gamers; i++)
			{
				INetworkGamer g = session.GetGamer(i);
				if (!g.IsLocal) ret = g;
			}
			return ret;
		}

		public void SetLocalScore(TargetManager targetManager)
		{
			float ac = targetManager.ShotsFired > 0 ? (float)targetManager.TargetsHit / (float)targetManager.ShotsFired : 0;
			ownStageData.SetData(targetManager.RoundScore, ac, targetManager.TargetsHit);
		}

		public void SetOpponentScore(int score, float accuracy, int targetsHit)
		{
			opponentStageData.SetData(score, accuracy, targetsHit);
		}

		/// <summary>
		/// Marks the opponent ended; whichever of this and SendRoundEnded arrives second triggers
		/// the finish in CheckRoundEnd.
		/// </summary>
		public void OpponentEndedRound(int score, float accuracy, int targetsHit)
		{
			opponentStageData.SetData(score, accuracy, targetsHit);
			opponentStageData.Ended = true;
			CheckRoundEnd();
		}

		public void SendRoundEnded(TargetManager targetManager)
		{
			float ac;
			if (targetManager.ShotsFired > 0)
			{
				ac = (float)targetManager.TargetsHit / (float)targetManager.ShotsFired;
			}
			else
			{
				ac = 0;
			}
			this.ownStageData.SetData(targetManager.RoundScore, ac, targetManager.TargetsHit);
			this.ownStageData.Ended = true;

			PlayerEndedRoundPacket packet = PlayerEndedRoundPacket.GetPacket(targetManager.RoundScore, ac, targetManager.TargetsHit);
			packet.Send(this, LocalGamer);

			CheckRoundEnd();
		}

		/// <summary>
		/// Runs once both sides have ended. StageFinished does nothing on a client, but both sides
		/// invoke the stage's round-ended event.
		/// </summary>
		void CheckRoundEnd()
		{
			if (this.ownStageData.Ended && this.opponentStageData.Ended)
			{
				this.StageFinished();
				this.Stage.InvokeRoundEnded();
			}
		}

		/// <summary>
		/// Checks for a forfeit before Dispose sets the state to Finished. Dispose(false) keeps
		/// OnSessionEnd subscribers, and the stage data objects are replaced rather than cleared.
		/// </summary>
		public void Reset()
		{
			if (this.stageState == MultiplayerStageState.Playing)
			{
				this.persistentData.PastBattles.BattleForfeited(this.opponentData.RankPoints);
			}

			Dispose(false);
			opponentData = null;
			opponentStageData = new PlayerStageData();
			ownData = null;
			ownStageData = new PlayerStageData();
		}

		/// <summary>
		/// The session field is nulled before s.Dispose runs, so any handler fired during disposal
		/// already sees Active as false.
		/// </summary>
		void Dispose(bool totalDispose)
		{
			enableUpdates = false;
			OnBeginLoad = null;
			OnBeginStage = null;
			stageState = MultiplayerStageState.Finished;
			readyPlayers.Clear();
			if (session != null)
			{
				Session s = session;
				session = null;
				s.Dispose();
			}
			if (totalDispose) OnSessionEnd = null;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
		}

		#endregion

		/// <summary>
		/// The constructor taking only a gamer leaves rankPoints at 1000 and both ids null until
		/// ReadPacket fills them.
		/// </summary>
		public class PlayerData
		{
			int rankPoints = 1000;
			public int RankPoints { get { return rankPoints; } }

			string weaponId;
			public string WeaponId { get { return weaponId; } }

			string camoId;
			public string CamoId { get { return camoId; } }

			INetworkGamer gamer;
			public INetworkGamer Gamer { get { return gamer; } }

			public PlayerData(int rankPoints, string weaponId, string camoId, INetworkGamer gamer)
			{
				this.rankPoints = rankPoints;
				this.weaponId = weaponId;
				this.camoId = camoId;
				this.gamer = gamer;
			}

			public PlayerData(INetworkGamer gamer)
			{
				this.gamer = gamer;
			}

			/// <summary>
			/// Must read in the exact order WritePacket writes: one Int32, then two strings.
			/// </summary>
			public void ReadPacket(IPacketReader reader)
			{
				this.rankPoints = reader.ReadInt32();
				this.weaponId = reader.ReadString();
				this.camoId = reader.ReadString();
			}

			public void WritePacket(IPacketWriter writer)
			{
				writer.Write((int)this.rankPoints);
				writer.Write((String)this.weaponId);
				writer.Write((String)this.camoId);
			}
		}

		/// <summary>
		/// Score, accuracy and hits for one side's round; Ended marks that side's round as over for
		/// CheckRoundEnd.
		/// </summary>
		public class PlayerStageData
		{
			int score;
			public int Score { get { return score; } }

			float accuracy;
			public float Accuracy { get { return accuracy; } }

			int hits;
			public int Hits { get { return hits; } }

			bool ended = false;
			public bool Ended { get { return ended; } set { ended = value; } }

			public void SetData(int score, float accuracy, int hits)
			{
				this.score = score;
				this.accuracy = accuracy;
				this.hits = hits;
			}
		}
	}
}
