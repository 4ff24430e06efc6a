/*
 * Keeps one player's battle history, win/draw/loss totals and rank points, and stores them in an
 * XML file in that player's storage container. The constructor asks StorageManager for a read,
 * with Init as the callback; Init loads the file or falls back to defaults. AddPastBattle,
 * UpdateRank and BattleForfeited change the in-memory state and then call Save(false). Save hands
 * the write to StorageManager.Post, and savePending blocks further save requests until the Save
 * callback has run. The static ResetData deletes the file without touching any instance already in
 * memory.
 */
namespace FiringRange2.Logic.Mode.Arcade
{
    using Quasar.GameUtils.Game;
    using Quasar.GameUtils.Storage;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Linq;
    using Quasar.Global;
    using FiringRange2.Logic.Stage;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Storage;

    /// <summary>
    /// Singleton class that contains past battle information.
    /// </summary>
    class PastBattles
    {
        #region Constants
        /// <summary>
        /// Same name used for loading, writing and deleting.
        /// </summary>
        private const string SAVE_FILE = "past_battles.xml";
        #endregion

        #region Single-battle class
        /// <summary>
        /// Record of one match. Its fields are set only by the public constructor or by ParseXml,
        /// and the properties are read-only.
        /// </summary>
        public class PastBattleEntry
        {
            DateTime when;
            string opponent;
            int opponentRank;
            int ownScore;
            int opponentScore;
            Weapon.WeaponTypes weapon;
            ArcadePersistentGameData.LightSettings setting;

            public DateTime When
            {
                get { return this.when; }
            }

            public string Opponent
            {
                get { return this.opponent; }
            }

            public int OpponentRank
            {
                get { return this.opponentRank; }
            }

            public int OwnScore
            {
                get { return this.ownScore; }
            }

            public int OpponentScore
            {
                get { return this.opponentScore; }
            }

            public Weapon.WeaponTypes Weapon
            {
                get { return this.weapon; }
            }

            public ArcadePersistentGameData.LightSettings Setting
            {
                get { return this.setting; }
            }

            public PastBattleEntry(DateTime when, string opponent, int opponentRank,
                int ownScore, int opponentScore, Weapon.WeaponTypes weaponType,
                ArcadePersistentGameData.LightSettings setting)
            {
                this.when = when;
                this.opponent = opponent;
                this.opponentRank = opponentRank;
                this.ownScore = ownScore;
                this.opponentScore = opponentScore;
                this.weapon = weaponType;
                this.setting = setting;
            }

            private PastBattleEntry()
            {
            }

            /// <summary>
            /// Reads the attributes written by ToXml. The time is stored as DateTime ticks, and the
            /// weapon and light setting as ints that are cast back to their enums.
            /// </summary>
            public static PastBattleEntry ParseXml(XElement xe)
            {
                PastBattleEntry result = new PastBattleEntry();

                result.when = new DateTime(XDocHelper.ParseLongAttribute(xe, "when"));
                result.opponent = XDocHelper.GetAttribute(xe, "opponent");
                result.ownScore = XDocHelper.ParseIntAttribute(xe, "own_score");
                result.opponentScore = XDocHelper.ParseIntAttribute(xe, "opponent_score");
                result.opponentRank = XDocHelper.ParseIntAttribute(xe, "opponent_rank");
                result.weapon = (Weapon.WeaponTypes)XDocHelper.ParseIntAttribute(xe, "weapon");
                result.setting = (ArcadePersistentGameData.LightSettings)XDocHelper.ParseIntAttribute(xe, "setting");

                return result;
            }

            /// <summary>
            /// Fills an element the caller created; the caller also attaches it to the document.
            /// </summary>
            public void ToXml(XElement xe)
            {
                XDocHelper.SetLongAttribute(xe, "when", this.when.Ticks);
                XDocHelper.SetAttribute(xe, "opponent", this.opponent);
                XDocHelper.SetIntAttribute(xe, "own_score", this.ownScore);
                XDocHelper.SetIntAttribute(xe, "opponent_score", this.opponentScore);
                XDocHelper.SetIntAttribute(xe, "opponent_rank", this.opponentRank);
                XDocHelper.SetIntAttribute(xe, "weapon", (int)this.weapon);
                XDocHelper.SetIntAttribute(xe, "setting", (int)this.setting);
            }
        }
        #endregion

        #region Set and get functions
        /// <summary>
        /// Starting rank of 1000; Init and the rank fallback in TryLoad use the same value.
        /// </summary>
        private int rankPoints = 1000;
        /// <summary>
        /// Player's Rank points.
        /// </summary>
        public int RankPoints
        {
            get
            {
                return this.rankPoints;
            }
            set
            {
                this.rankPoints = value;
            }
        }

        /// <summary>
        /// Set only by UpdateRank and BattleForfeited. It is not written to the file, so it is 0
        /// after a load.
        /// </summary>
        private int lastRankVariation = 0;
        /// <summary>
        /// Player's last rank variation
        /// </summary>
        public int LastRankVariation
        {
            get { return this.lastRankVariation; }
        }

        /// <summary>
        /// Kept newest first: TryLoad sorts by descending date, and AddPastBattle inserts at index
        /// 0 and trims the list to 1000 entries.
        /// </summary>
        private List<PastBattleEntry> pastBattles = new List<PastBattleEntry>();
        /// <summary>
        /// List of past battles.
        /// </summary>
        public List<PastBattleEntry> Battles
        {
            // Returns the live list, so changes made by callers end up in the next save.
            get { return this.pastBattles; }
        }

        private int totalVictories = 0;
        /// <summary>
        /// Total victories.
        /// </summary>
        public int TotalVictories
        {
            get { return this.totalVictories; }
        }

        private int totalDefeats = 0;
        /// <summary>
        /// Total defeats.
        /// </summary>
        public int TotalDefeats
        {
            get { return this.totalDefeats; }
        }

        private int totalDraws = 0;
        /// <summary>
        /// Total draws.
        /// </summary>
        public int TotalDraws
        {
            get { return this.totalDraws; }
        }
        #endregion

        #region Saving and loading
        PlayerIndex playerIndex;
        /// <summary>
        /// True from a deferred Save request until the Save callback finishes. While it is true,
        /// every Save call returns early, including Save(true).
        /// </summary>
        bool savePending;

        public PastBattles(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
            StorageManager.Instance.Exec(playerIndex, this.Init, null, StorageManager.IOType.Read);
        }

        /// <summary>
        /// Trial mode never writes. With now set, the write goes through Exec; otherwise it goes
        /// through Post and savePending is raised.
        /// </summary>
        public void Save(bool now)
        {
            if(this.savePending)
            {
                return;
            }

            if(PlatformInterface.Instance.IsTrial)
            {
                return;
            }

            if(now)
            {
                StorageManager.Instance.Exec(this.playerIndex, this.Save, null, StorageManager.IOType.Write);
            }
            else
            {
                this.savePending = true;
                StorageManager.Instance.Post(this.playerIndex, this.Save, null, StorageManager.IOType.Write);
            }
        }

        /// <summary>
        /// Initializes history data
        /// </summary>
        private void Init(StorageContainer container, object parameters)
        {
            // Without a container, nothing can be read, so defaults are used.
            if(container == null)
            {
                this.Init();
            }
            else
            {
                bool initDone = false;

                initDone = this.TryLoad(container, SAVE_FILE);

                // TryLoad may have set some fields before it failed; Init resets all of them and
                // clears the list, so a partly read file never mixes with the defaults.
                if(!initDone)
                {
                    this.Init();
                }
            }
        }

        private bool TryLoad(StorageContainer container, string fileName)
        {
            // Every failure, whether in opening, parsing or reading attributes, is swallowed and
            // reported as false.
            try
            {
                if(container.FileExists(fileName))
                {
                    using(Stream s = container.OpenFile(fileName, FileMode.Open))
                    {
                        XDocument doc = XDocument.Load(s);

                        // Only the rank has an explicit fallback of 1000 here; the totals rely on
                        // XDocHelper's default.
                        this.rankPoints = XDocHelper.ParseIntAttribute(doc.Root, "rank", 1000);
                        this.totalVictories = XDocHelper.ParseIntAttribute(doc.Root, "victories");
                        this.totalDefeats = XDocHelper.ParseIntAttribute(doc.Root, "defeats");
                        this.totalDraws = XDocHelper.ParseIntAttribute(doc.Root, "draws");

                        // Every child element is parsed as a battle, whatever its name.
                        foreach(XElement xe in doc.Root.Elements())
                        {
                            PastBattleEntry replay = PastBattleEntry.ParseXml(xe);

                            if(replay != null)
                            {
                                this.pastBattles.Add(replay);
                            }
                        }

                        this.pastBattles.Sort(this.CompareBattles);

                        return true;
                    }
                }
            }
            catch(Exception)
            {
            }

            return false;
        }

        private int CompareBattles(PastBattleEntry p1, PastBattleEntry p2)
        {
            // Comparing p2 to p1 reverses the order, so later dates sort first.
            return p2.When.CompareTo(p1.When);
        }

        /// <summary>
        /// Saves the current history list
        /// </summary>
        private void Save(StorageContainer container, object parameters)
        {
            // Without a container, nothing is written, but savePending is still cleared below so
            // later saves are not blocked.
            if(container != null)
            {
                try
                {
                    XDocument doc = new XDocument();
                    XElement battlesElement = new XElement("Battles");

                    XDocHelper.SetIntAttribute(battlesElement, "rank", this.rankPoints);
                    XDocHelper.SetIntAttribute(battlesElement, "victories", this.totalVictories);
                    XDocHelper.SetIntAttribute(battlesElement, "defeats", this.totalDefeats);
                    XDocHelper.SetIntAttribute(battlesElement, "draws", this.totalDraws);

                    // Written for reference only; TryLoad does not read it back.
                    XDocHelper.SetLongAttribute(battlesElement, "save_date", DateTime.Now.Ticks);

                    foreach(PastBattleEntry replay in this.pastBattles)
                    {
                        XElement replaySlot = new XElement("Battle");
                        replay.ToXml(replaySlot);
                        battlesElement.Add(replaySlot);
                    }

                    doc.Add(battlesElement);

                    // FileMode.Create replaces any existing file with the full current state.
                    using(Stream s = container.OpenFile(SAVE_FILE, FileMode.Create))
                    {
                        doc.Save(s);
                        s.Close();
                    }
                }
                catch(Exception)
                {
                }
            }

            // Cleared whether the write succeeded, failed or was skipped.
            this.savePending = false;
        }

        /// <summary>
        /// Initializes the instance to default values
        /// </summary>
        private void Init()
        {
            this.pastBattles.Clear();

            this.rankPoints = 1000;
            this.totalVictories = 0;
            this.totalDefeats = 0;
            this.totalDraws = 0;
        }

        /// <summary>
        /// Inserts the entry first, drops the oldest entries beyond 1000, counts the result, then
        /// requests a deferred save.
        /// </summary>
        public void AddPastBattle(PastBattleEntry battleEntry)
        {
            this.pastBattles.Insert(0, battleEntry);

            while(this.pastBattles.Count > 1000)
            {
                this.pastBattles.RemoveAt(this.pastBattles.Count - 1);
            }

            // The outcome comes from the scores alone: equal scores are a draw and a higher own
            // score is a victory.
            if(battleEntry.OwnScore == battleEntry.OpponentScore)
            {
                this.totalDraws++;
            }
            else if(battleEntry.OwnScore > battleEntry.OpponentScore)
            {
                this.totalVictories++;
            }
            else
            {
                this.totalDefeats++;
            }

            this.Save(false);
        }

        /// <summary>
        /// Updates the current rank points.
        /// </summary>
        /// <param name="opponentRankPoints">The opponent rank points.</param>
        /// <param name="matchResult">The match result.</param>
        public void UpdateRank(int opponentRankPoints, int matchResult)
        {
            // Elo expected score. With own rank 1000 and opponent 1200: 1/(1 + 10^0.5) ≈ 0.240.
            double scoreWinner = 1.0 / (1 + Math.Pow(10, (opponentRankPoints - this.rankPoints) / 400.0));
            double actualScore = 0.0;

            // A positive result scores 1, zero scores 0.5, and a negative result keeps 0.
            if(matchResult > 0)
            {
                actualScore = 1.0;
            }
            else if(matchResult == 0)
            {
                actualScore = 0.5;
            }

            // K-factor of 10, rounded with Math.Round. In the 1000-versus-1200 example, a win
            // gives +8 (7.6), a draw +3 (2.6) and a loss -2 (-2.4). Between equal ranks the
            // changes are +5, 0 and -5.
            this.lastRankVariation = (int)Math.Round(10 * (actualScore - scoreWinner));

            this.rankPoints += this.lastRankVariation;

            this.Save(false);
        }

        public void BattleForfeited(int forfeited)
        {
            // A fixed 10-point penalty, whatever the ranks involved. It adds no battle entry and
            // changes no totals.
            this.lastRankVariation = -10;
            this.rankPoints -= 10;

            this.Save(false);
        }
        #endregion
        #region Static methods
        /// <summary>
        /// Deletes the stored file for that player; a PastBattles instance already in memory keeps
        /// its data and would write it back on its next save.
        /// </summary>
        public static void ResetData(PlayerIndex playerIndex)
        {
            StorageManager.Instance.Exec(playerIndex, PastBattles.ResetData, null, StorageManager.IOType.Write);
        }

        private static void ResetData(StorageContainer container, object parameters)
        {
            if(container != null)
            {
                try
                {
                    // Deletes only an existing file, and any storage error is swallowed.
                    if(container.FileExists(SAVE_FILE))
                    {
                        container.DeleteFile(SAVE_FILE);
                    }
                }
                catch(Exception)
                {
                }
            }
        }
        #endregion
    }
}
