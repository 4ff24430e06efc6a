// Stand-in for the engine's high scores: every entry kept on this machine, boards per period ordered by the entry's CompareTo, one save file; nothing is shared.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Storage;
using Quasar.GameUtils.XBLIG.Scores;

namespace Quasar.GameUtils.Scores
{
    public partial class Highscore
    {
        /// <summary>When true, lower scores rank first.</summary>
        public static bool ReverseOrder;
    }

    public partial class ScoreOrganizer<T>
    {
        /// <summary>The manager whose entries this organizer orders.</summary>
        public XBLIGScoreManager<T> ScoreManager { get; internal set; }

        /// <summary>Most entries a board keeps.</summary>
        public int MaxEntryCount(ScorePeriod period)
        {
            return 100;
        }

        /// <summary>The player's best entry on the board and its zero-based position; null and 0 if none.</summary>
        public T BestEntry(PlayerIndex who, ScorePeriod period, bool isLocal, out uint worldPosition)
        {
            string gamertag = Quasar.GameUtils.Player.Player.GetPlayerName(who);
            List<T> board = isLocal ? ScoreManager.LocalAggregateHighscores(period) : ScoreManager.AggregateHighscores(period);
            for (int i = 0; i < board.Count; i++)
            {
                if (board[i].CompareGamer(gamertag))
                {
                    worldPosition = (uint)i;
                    return board[i];
                }
            }
            worldPosition = 0;
            return null;
        }

        /// <summary>Fills space with the whole board of the period.</summary>
        private int FillBoard(List<T> space, ScorePeriod period)
        {
            space.Clear();
            space.AddRange(ScoreManager.AggregateHighscores(period));
            return space.Count;
        }

        private void PruneToMax(List<T> list, ScorePeriod period)
        {
            int max = MaxEntryCount(period);
            if (list.Count > max)
                list.RemoveRange(max, list.Count - max);
        }
    }
}

namespace Quasar.GameUtils.XBLIG.Scores
{
    /// <summary>A score entry: who made it and when; the game's entry adds its own fields.</summary>
    public partial class XBLIGHighscore
    {
        private string gamer = "";
        private DateTime when;

        public XBLIGHighscore()
        {
        }

        public XBLIGHighscore(string gamer, DateTime when, bool isLocal)
        {
            this.gamer = gamer;
            this.when = when;
            IsLocal = isLocal;
        }

        public string Gamer
        {
            get { return gamer; }
        }

        public DateTime When
        {
            get { return when; }
        }

        /// <summary>Made on this machine (only those are saved).</summary>
        public bool IsLocal { get; internal set; }

        /// <summary>A sample entry shown in the trial; never saved.</summary>
        public bool IsFake { get; set; }

        public bool CompareGamer(string gamertag)
        {
            return string.Equals(gamer, gamertag, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>At equal scores the older entry ranks first, then by gamertag.</summary>
        public int CompareTo(XBLIGHighscore other)
        {
            if (other == null)
                return -1;
            int result = when.CompareTo(other.when);
            return result != 0 ? result : string.CompareOrdinal(gamer, other.gamer);
        }

        public bool Equals(XBLIGHighscore other)
        {
            return other != null && other.when == when && CompareGamer(other.gamer);
        }

        private void WriteBase(BinaryWriter writer)
        {
            writer.Write(gamer);
            writer.Write(when.Ticks);
        }

        private bool ReadBase(BinaryReader reader)
        {
            gamer = reader.ReadString();
            long ticks = reader.ReadInt64();
            if (ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
                return false;
            when = new DateTime(ticks);
            return true;
        }

        /// <summary>Fields 0 and 1: gamertag and date ticks.</summary>
        private void EncodeBase(StringBuilder sb)
        {
            sb.Append(gamer).Append(';').Append(when.Ticks.ToString(CultureInfo.InvariantCulture));
        }

        private bool DecodeBase(string[] parts)
        {
            long ticks;
            if (parts.Length < 2 || !long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)
                || ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
                return false;
            gamer = parts[0];
            when = new DateTime(ticks);
            return true;
        }
    }

    /// <summary>
    /// Keeps every entry of this machine (plus the trial's sample entries) and builds the boards.
    /// Local entries are saved with their own Write in one file and read back with Read; the
    /// checksum is not stored, so a saved entry is never rejected for it.
    /// </summary>
    public partial class XBLIGScoreManager<T>
    {
        private const string FileName = "highscores.dat";
        private const int FileVersion = 1;

        private readonly ScoreOrganizer<T> organizer;
        private readonly List<T> entries = new List<T>();
        private readonly Dictionary<int, List<T>> boards = new Dictionary<int, List<T>>();
        private DateTime boardsDay;
        private bool savePending;

        public XBLIGScoreManager(KeyValuePair<int, int> version, ScoreOrganizer<T> organizer)
        {
            this.organizer = organizer;
            organizer.ScoreManager = this;
            Load();
        }

        /// <summary>Whether scores would be shared with other consoles; nothing is shared here.</summary>
        public bool Enabled { get; set; }

        public ScoreOrganizer<T> ScoreOrganizer
        {
            get { return organizer; }
        }

        /// <summary>Adds a score made on this machine and saves it when saving is enabled.</summary>
        public void SetNewScore(T score)
        {
            score.IsLocal = true;
            AddScore(score, true);
        }

        /// <summary>Adds an entry; save says whether to write the file (when saving is enabled).</summary>
        public void AddScore(T score, bool save)
        {
            entries.Add(score);
            boards.Clear();
            if (save && !savePending)
            {
                savePending = true;
                StorageManager.Instance.Post(PlayerIndex.One, Write, null, StorageManager.IOType.Write);
            }
        }

        /// <summary>The board of the period: every entry in it, best first, pruned by the organizer.</summary>
        public List<T> AggregateHighscores(ScorePeriod period)
        {
            return Board(period, false);
        }

        /// <summary>The same board made of this machine's entries only.</summary>
        public List<T> LocalAggregateHighscores(ScorePeriod period)
        {
            return Board(period, true);
        }

        /// <summary>Writes the local entries now.</summary>
        public void Save()
        {
            StorageManager.Instance.Exec(PlayerIndex.One, Write, null, StorageManager.IOType.Write);
        }

        /// <summary>Drops every entry and reads the local ones back from the save file.</summary>
        internal void Load()
        {
            entries.Clear();
            boards.Clear();
            StorageManager.Instance.Exec(PlayerIndex.One, Read, null, StorageManager.IOType.Read);
        }

        private List<T> Board(ScorePeriod period, bool localOnly)
        {
            if (boardsDay != DateTime.Today)
            {
                boards.Clear();
                boardsDay = DateTime.Today;
            }
            int key = (int)period * 2 + (localOnly ? 1 : 0);
            List<T> board;
            if (!boards.TryGetValue(key, out board))
            {
                board = new List<T>();
                foreach (T entry in entries)
                {
                    if ((!localOnly || entry.IsLocal) && InPeriod(entry.When, period))
                        board.Add(entry);
                }
                board.Sort();
                organizer.CheckPrune(board, period, true);
                boards.Add(key, board);
            }
            return board;
        }

        /// <summary>Daily: today; weekly: the last 7 days; monthly: the last 30 days; all: always.</summary>
        private static bool InPeriod(DateTime when, ScorePeriod period)
        {
            switch (period)
            {
                case ScorePeriod.Daily:
                    return when.Date == DateTime.Today;
                case ScorePeriod.Weekly:
                    return when.Date > DateTime.Today.AddDays(-7);
                case ScorePeriod.Monthly:
                    return when.Date > DateTime.Today.AddDays(-30);
                default:
                    return true;
            }
        }

        private void Write(StorageContainer container, object parameters)
        {
            savePending = false;
            if (container == null)
                return;
            List<T> local = entries.FindAll(e => e.IsLocal && !e.IsFake);
            using (BinaryWriter writer = new BinaryWriter(container.OpenFile(FileName, FileMode.Create)))
            {
                writer.Write(FileVersion);
                writer.Write(local.Count);
                foreach (T entry in local)
                    entry.Write(writer);
            }
        }

        private void Read(StorageContainer container, object parameters)
        {
            if (container == null || !container.FileExists(FileName))
                return;
            try
            {
                using (BinaryReader reader = new BinaryReader(container.OpenFile(FileName, FileMode.Open)))
                {
                    if (reader.ReadInt32() != FileVersion)
                        return;
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        T entry = new T();
                        if (!entry.Read(reader))
                            break;
                        entry.IsLocal = true;
                        entries.Add(entry);
                    }
                }
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>The engine's debug screen for shared scores: never used, as nothing is shared.</summary>
    public partial class XBLIGDebugScoreSection<T>
    {
        public static bool ReadyToUse
        {
            get { return false; }
        }

        public XBLIGDebugScoreSection(XBLIGScoreManager<T> manager)
            : base(Quasar.GameUtils.Sections.Priority.Above)
        {
        }
    }
}
