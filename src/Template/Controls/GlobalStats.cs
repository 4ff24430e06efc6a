/*
 * Exposes the current player's statistics as read-only values for a layout control. These include
 * best all-time short- and long-range scores with their positions, play time, money, accuracy, and
 * multiplayer rank points and results. Each value is read on access from the arcade persistent
 * data captured at construction and from the stats and score managers, using the setup's player
 * index.
 */
using Quasar.GameUtils.Logic.Mode;
using Quasar.GUI;
using System;
using Quasar.GameUtils.Stats;
using Quasar.GameUtils.Scores;
using FiringRange2.Scores;
using FiringRange2.Logic.Mode.Arcade;
using Quasar.GameUtils.Player;

namespace FiringRange2.Template.Controls
{
    class GlobalStats : Control
    {
        public const string Type = "GlobalStats";

        public override string ControlType
        {
            get { return Type; }
        }

        private ArcadePersistentGameData persistentData;

        public GlobalStats(Layout layout)
            : base(layout)
        {
            // Captured once at construction. Every member below reads through this reference and
            // its Setup.PlayerIndex.
            persistentData = GameManager.PersistentData as ArcadePersistentGameData;
        }

        public GameHighscore BestShortRangeScore(out uint pos)
        {
            // Looks up the player's best entry by player name for the all-time period, filtered by
            // range. pos receives its position.
            return GameScoreManager.Instance.ScoreOrganizer.BestEntry(Player.GetPlayerName(persistentData.Setup.PlayerIndex), ScorePeriod.AllTime, false,
                ArcadePersistentGameData.Ranges.Short, out pos);
        }

        public GameHighscore BestLongRangeScore(out uint pos)
        {
            return GameScoreManager.Instance.ScoreOrganizer.BestEntry(Player.GetPlayerName(persistentData.Setup.PlayerIndex), ScorePeriod.AllTime, false,
                ArcadePersistentGameData.Ranges.Long, out pos);
        }

        public long Playtime
        {
            get
            {
                return StatsManager.Instance.GetPlayerProgress(persistentData.Setup.PlayerIndex).GetStat("play_time").Progress;
            }
        }

        public long Money
        {
            get { return persistentData.UnlockData.Money; }
        }

        public float Accuracy
        {
            get
            {
                StatProgress accuracy = StatsManager.Instance.GetPlayerProgress(persistentData.Setup.PlayerIndex).GetStat("accuracy");
                // A player with no accuracy samples reads as 1. Otherwise accuracy is progress
                // over count, e.g. 45 of 60 gives 0.75.
                return accuracy.Count == 0 ? 1 : (float)accuracy.Progress / (float)accuracy.Count;
            }
        }

        public int RankPoints { get { return persistentData.PastBattles.RankPoints; } }
        public int MPVictories { get { return persistentData.PastBattles.TotalVictories; } }
        public int MPDefeats { get { return persistentData.PastBattles.TotalDefeats; } }
        public int MPDraws { get { return persistentData.PastBattles.TotalDraws; } }
    }
}
