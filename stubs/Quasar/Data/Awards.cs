// Stand-in for the engine's awards: the game's awards (Content/Awards.txt) unlock and count per player and are saved in the save folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Storage;

namespace Quasar.GameUtils.Awards
{
    /// <summary>One award of the game: a progress award has a target above 1.</summary>
    internal class AwardDefinition
    {
        internal string Id;
        internal string TitleKey;
        internal int Target;
    }

    public partial class AwardManager
    {
        /// <summary>What one player has: progress counts and unlocked ids.</summary>
        private class PlayerAwards
        {
            internal readonly Dictionary<string, int> Progress = new Dictionary<string, int>();
            internal readonly HashSet<string> Unlocked = new HashSet<string>();
        }

        private static AwardManager instance;
        private static List<AwardDefinition> definitions;
        private readonly Dictionary<PlayerIndex, PlayerAwards> players = new Dictionary<PlayerIndex, PlayerAwards>();

        public static AwardManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new AwardManager();
                return instance;
            }
            internal set { instance = value; }
        }

        /// <summary>The game's awards, in file order: "id TITLE_KEY [target]" a line.</summary>
        internal static IList<AwardDefinition> Definitions
        {
            get
            {
                if (definitions == null)
                {
                    definitions = new List<AwardDefinition>();
                    string path = Path.Combine(AppContext.BaseDirectory, "Content", "Awards.txt");
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                            if (parts.Length < 2 || parts[0].StartsWith("#"))
                                continue;
                            AwardDefinition award = new AwardDefinition();
                            award.Id = parts[0];
                            award.TitleKey = parts[1];
                            award.Target = parts.Length > 2 ? int.Parse(parts[2], CultureInfo.InvariantCulture) : 1;
                            definitions.Add(award);
                        }
                    }
                }
                return definitions;
            }
        }

        /// <summary>Unlocks the award once; later calls cost a set lookup.</summary>
        public void UnlockAward(PlayerIndex playerIndex, string id)
        {
            GetPlayer(playerIndex).Unlocked.Add(id);
        }

        /// <summary>Counts one step; the award unlocks when the count reaches its target.</summary>
        public void IncAwardProgress(PlayerIndex playerIndex, string id)
        {
            PlayerAwards player = GetPlayer(playerIndex);
            if (player.Unlocked.Contains(id))
                return;
            int progress;
            player.Progress.TryGetValue(id, out progress);
            player.Progress[id] = ++progress;
            if (progress >= TargetOf(id))
                player.Unlocked.Add(id);
        }

        /// <summary>Nothing to do per frame.</summary>
        public void Update()
        {
        }

        /// <summary>Writes the awards of every player seen so far.</summary>
        public void Save()
        {
            foreach (KeyValuePair<PlayerIndex, PlayerAwards> player in players)
                StorageManager.Instance.Exec(player.Key, Write, player, StorageManager.IOType.Write);
        }

        internal bool IsUnlocked(PlayerIndex playerIndex, string id)
        {
            return GetPlayer(playerIndex).Unlocked.Contains(id);
        }

        internal int GetProgress(PlayerIndex playerIndex, string id)
        {
            int progress;
            GetPlayer(playerIndex).Progress.TryGetValue(id, out progress);
            return progress;
        }

        private static int TargetOf(string id)
        {
            foreach (AwardDefinition award in Definitions)
            {
                if (award.Id == id)
                    return award.Target;
            }
            return 1;
        }

        private static string FileName(PlayerIndex playerIndex)
        {
            return "awards_" + playerIndex + ".txt";
        }

        /// <summary>The player's awards, read from the save folder on first use.</summary>
        private PlayerAwards GetPlayer(PlayerIndex playerIndex)
        {
            PlayerAwards player;
            if (!players.TryGetValue(playerIndex, out player))
            {
                player = new PlayerAwards();
                players.Add(playerIndex, player);
                StorageManager.Instance.Exec(playerIndex, Read, new KeyValuePair<PlayerIndex, PlayerAwards>(playerIndex, player), StorageManager.IOType.Read);
            }
            return player;
        }

        /// <summary>Lines "id unlocked(0/1) progress".</summary>
        private static void Write(StorageContainer container, object parameters)
        {
            if (container == null)
                return;
            KeyValuePair<PlayerIndex, PlayerAwards> pair = (KeyValuePair<PlayerIndex, PlayerAwards>)parameters;
            HashSet<string> ids = new HashSet<string>(pair.Value.Unlocked);
            ids.UnionWith(pair.Value.Progress.Keys);
            using (StreamWriter writer = new StreamWriter(container.OpenFile(FileName(pair.Key), FileMode.Create)))
            {
                foreach (string id in ids)
                {
                    int progress;
                    pair.Value.Progress.TryGetValue(id, out progress);
                    writer.WriteLine(id + " " + (pair.Value.Unlocked.Contains(id) ? 1 : 0) + " " + progress.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        private static void Read(StorageContainer container, object parameters)
        {
            KeyValuePair<PlayerIndex, PlayerAwards> pair = (KeyValuePair<PlayerIndex, PlayerAwards>)parameters;
            if (container == null || !container.FileExists(FileName(pair.Key)))
                return;
            using (StreamReader reader = new StreamReader(container.OpenFile(FileName(pair.Key), FileMode.Open)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Split(' ');
                    int progress;
                    if (parts.Length != 3 || !int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out progress))
                        continue;
                    if (parts[1] == "1")
                        pair.Value.Unlocked.Add(parts[0]);
                    if (progress > 0)
                        pair.Value.Progress[parts[0]] = progress;
                }
            }
        }
    }

    /// <summary>The engine's award overlay: draws nothing here.</summary>
    public partial class AwardsSection
    {
        private static AwardsSection instance;

        public static AwardsSection Instance
        {
            get
            {
                if (instance == null)
                    instance = new AwardsSection();
                return instance;
            }
        }

        private AwardsSection()
            : base(Quasar.GameUtils.Sections.Priority.Above)
        {
        }
    }
}
