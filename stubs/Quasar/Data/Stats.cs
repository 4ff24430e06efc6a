// Stand-in for the engine's stats: per-player counters (a progress and a count) saved in the save folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Storage;

namespace Quasar.GameUtils.Stats
{
    /// <summary>One stat: a running total, and for a ratio the total it is out of.</summary>
    public partial class StatProgress
    {
        public long Progress { get; internal set; }
        public long Count { get; internal set; }
    }

    public partial class StatsManager
    {
        /// <summary>The stats of one player.</summary>
        public class PlayerProgress
        {
            private readonly Dictionary<string, StatProgress> stats = new Dictionary<string, StatProgress>();

            internal IDictionary<string, StatProgress> Stats
            {
                get { return stats; }
            }

            /// <summary>The stat, created at zero if it was never counted; never null.</summary>
            public StatProgress GetStat(string key)
            {
                StatProgress stat;
                if (!stats.TryGetValue(key, out stat))
                {
                    stat = new StatProgress();
                    stats.Add(key, stat);
                }
                return stat;
            }
        }

        private static StatsManager instance;
        private readonly Dictionary<PlayerIndex, PlayerProgress> players = new Dictionary<PlayerIndex, PlayerProgress>();

        public static StatsManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new StatsManager();
                return instance;
            }
            internal set { instance = value; }
        }

        public void IncStatProgress(PlayerIndex playerIndex, string key)
        {
            IncStatProgress(playerIndex, key, 1, 0);
        }

        public void IncStatProgress(PlayerIndex playerIndex, string key, long amount)
        {
            IncStatProgress(playerIndex, key, amount, 0);
        }

        /// <summary>Adds to a ratio stat: amount out of count (e.g. hits out of shots).</summary>
        public void IncStatProgress(PlayerIndex playerIndex, string key, long amount, long count)
        {
            StatProgress stat = GetPlayerProgress(playerIndex).GetStat(key);
            stat.Progress += amount;
            stat.Count += count;
        }

        /// <summary>Keeps the highest value set.</summary>
        public void SetStatProgress(PlayerIndex playerIndex, string key, long value)
        {
            StatProgress stat = GetPlayerProgress(playerIndex).GetStat(key);
            if (value > stat.Progress)
                stat.Progress = value;
        }

        /// <summary>The player's stats, read from the save folder on first use.</summary>
        public PlayerProgress GetPlayerProgress(PlayerIndex playerIndex)
        {
            PlayerProgress player;
            if (!players.TryGetValue(playerIndex, out player))
            {
                player = new PlayerProgress();
                players.Add(playerIndex, player);
                StorageManager.Instance.Exec(playerIndex, Read, new KeyValuePair<PlayerIndex, PlayerProgress>(playerIndex, player), StorageManager.IOType.Read);
            }
            return player;
        }

        /// <summary>Nothing to do per frame.</summary>
        public void Update()
        {
        }

        /// <summary>Writes the stats of every player seen so far.</summary>
        public void Save()
        {
            foreach (KeyValuePair<PlayerIndex, PlayerProgress> player in players)
                StorageManager.Instance.Exec(player.Key, Write, player, StorageManager.IOType.Write);
        }

        private static string FileName(PlayerIndex playerIndex)
        {
            return "stats_" + playerIndex + ".txt";
        }

        /// <summary>Lines "key progress count".</summary>
        private static void Write(StorageContainer container, object parameters)
        {
            if (container == null)
                return;
            KeyValuePair<PlayerIndex, PlayerProgress> pair = (KeyValuePair<PlayerIndex, PlayerProgress>)parameters;
            using (StreamWriter writer = new StreamWriter(container.OpenFile(FileName(pair.Key), FileMode.Create)))
            {
                foreach (KeyValuePair<string, StatProgress> stat in pair.Value.Stats)
                    writer.WriteLine(stat.Key + " " + stat.Value.Progress.ToString(CultureInfo.InvariantCulture) + " " + stat.Value.Count.ToString(CultureInfo.InvariantCulture));
            }
        }

        private static void Read(StorageContainer container, object parameters)
        {
            KeyValuePair<PlayerIndex, PlayerProgress> pair = (KeyValuePair<PlayerIndex, PlayerProgress>)parameters;
            if (container == null || !container.FileExists(FileName(pair.Key)))
                return;
            using (StreamReader reader = new StreamReader(container.OpenFile(FileName(pair.Key), FileMode.Open)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Split(' ');
                    long progress, count;
                    if (parts.Length != 3
                        || !long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out progress)
                        || !long.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out count))
                        continue;
                    StatProgress stat = pair.Value.GetStat(parts[0]);
                    stat.Progress = progress;
                    stat.Count = count;
                }
            }
        }
    }
}
