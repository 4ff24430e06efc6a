/*
 * Provides one game-wide score manager, built lazily the first time Instance is read, with a
 * GameScoreOrganizer and a KeyValuePair of 0 and 1 passed to the XBLIG base. The P2P flag lives in
 * a static field so it can be set before the manager exists. The constructor copies that flag into
 * Enabled, and later assignments push it straight into the live instance. Local scores arrive
 * through SetNewScore, stamped with the player's name and the current time. Update runs a one-time
 * check after the default timer passes 5000; in trial mode it seeds ranges 0 and 1 with fake
 * entries, and then always runs the base update.
 */
namespace FiringRange2.Scores
{
    using System;
    using System.Collections.Generic;
    using FiringRange2.Logic.Mode.Arcade;
    using Microsoft.Xna.Framework;
    using Quasar.GameUtils.Game;
    using Quasar.GameUtils.Player;
    using Quasar.GameUtils.Scores;
    using Quasar.GameUtils.XBLIG.Scores;
    using Quasar.Global;

    /// <summary>
    /// Score manager.
    /// </summary>
    internal class GameScoreManager : XBLIGScoreManager<GameHighscore>
    {
        #region Singleton
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static GameScoreManager instance;

        /// <summary>
        /// Gets the singleton.
        /// </summary>
        public static GameScoreManager Instance
        {
            get
            {
                // If the instance is null create it.
                if (instance == null)
                {
                    // The constructor ignores this argument and reads the static enableP2P itself.
                    instance = new GameScoreManager(enableP2P);
                }

                // Return the instance.
                return instance;
            }
        } 

        /// <summary>
        /// Gets or sets the P2P status of the currently-in-use GameScoreManager instance.
        /// </summary>
        public static bool EnableP2P
        {
            get
            {
                return enableP2P;
            }

            set
            {
                // Updating the live instance lets a change take effect without rebuilding the
                // manager.
                if (instance != null)
                {
                    instance.Enabled = value;
                }

                GameScoreManager.enableP2P = value;
            }
        }
        #endregion

        /// <summary>
        /// A latch that keeps the trial-seeding check to a single pass.
        /// </summary>
        private bool addedScores;

        /// <summary>
        /// Gets the organizer.
        /// </summary>
        public GameScoreOrganizer ScoreOrganizer
        {
            get
            {
                // The constructor always supplies a GameScoreOrganizer, so this cast yields that
                // organizer.
                return base.ScoreOrganizer as GameScoreOrganizer;
            }
        }

        /// <summary>
        /// Sets a new score.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="level"></param>
        /// <param name="score"></param>
        public void SetNewScore(PlayerIndex player, int level, long score, ArcadePersistentGameData.Ranges range)
        {
            // Entries made here are marked local, and their time is the moment of the call.
            base.SetNewScore(new GameHighscore(Player.GetPlayerName(player), DateTime.Now, level, score, range, true));
        }

        /// <summary>
        /// Starts as true, so P2P is on unless it is switched off before or after the instance is
        /// created.
        /// </summary>
        private static bool enableP2P = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected GameScoreManager(bool enabled) : base(new KeyValuePair<int, int>(0, 1), new GameScoreOrganizer())
        {
            // Set the P2P state now that the instance is created
            this.Enabled = GameScoreManager.enableP2P;
        }

        /// <summary>
        /// Updates the internal state.
        /// </summary>
        public override void Update()
        {
            // Seeding waits until the default timer's total time exceeds 5000 and then runs at
            // most once.
            if (!addedScores && Timer.DefaultTimer.TotalTime > 5000)
            {
                // Add fake scores if trial
                if (PlatformInterface.Instance.IsTrial)
                {
                    // Range values 0 and 1 each get the same 17 entries, 34 in total, with the
                    // round number stored as the level.
                    for (int i = 0; i < 2; ++i)
                    {
                        AddFakeScore("Maverick", 1, 5000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("Soap", 1, 15000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("Marcus", 1, 25000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("Duke", 1, 35000, (ArcadePersistentGameData.Ranges)i);

                        AddFakeScore("Mason", 2, 50000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("Reznov", 2, 75000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("Roach", 2, 85000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("Ramirez", 2, 100000, (ArcadePersistentGameData.Ranges)i);

                        AddFakeScore("Price", 3, 150000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("Ghost", 3, 200000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("Deuce", 3, 250000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("Hawkins", 3, 300000, (ArcadePersistentGameData.Ranges)i);

                        AddFakeScore("Chief", 4, 350000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("Mullins", 4, 400000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("Santiago", 4, 450000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("James", 4, 500000, (ArcadePersistentGameData.Ranges)i);
                        AddFakeScore("Matt", 4, 550000, (ArcadePersistentGameData.Ranges)i);
                    }
                }

                // Set even when not in trial, so a full game never re-checks.
                addedScores = true;
            }

            base.Update();
        }

        private void AddFakeScore(string name, int round, long score, ArcadePersistentGameData.Ranges range)
        {
            // Fake entries are marked non-local and flagged IsFake before being added through the
            // base.
            GameHighscore highscore = new GameHighscore(name, DateTime.Now, round, score, range, false);
            highscore.IsFake = true;
            base.AddScore(highscore, false);
        }
    }
}
