/*
 * Shapes how the game's score lists are pruned, filtered and searched, and splits each query by
 * range. CheckPrune trims aggregate boards to one entry per gamer per range, caps each range at
 * MaxEntryCount, and drops guest entries. GetHighscores narrows base results to RangeFilter.
 * BestEntry and PositionForScore walk the aggregate boards and count only entries of the requested
 * range. The dictionary and the two lists are reused scratch space, cleared or refilled at the
 * start of each call that uses them.
 */
namespace FiringRange2.Scores
{
    using System;
    using System.Collections.Generic;
    using FiringRange2.Logic.Mode.Arcade;
    using Quasar.GameUtils.Awards;
    using Microsoft.Xna.Framework;
    using Quasar.GameUtils.Player;
    using Quasar.GameUtils.Scores;
    using Quasar.Global;
    using Quasar.Language;
    using Quasar.GameUtils.Game;

    /// <summary>
    /// Score organizer.
    /// </summary>
    internal class GameScoreOrganizer : ScoreOrganizer<GameHighscore>
    {
        /// <summary>
        /// Starts at the range enum's zero value until the setter changes it.
        /// </summary>
        private ArcadePersistentGameData.Ranges rangeFilter;
        private Dictionary<string, int> usedNames = new Dictionary<string, int>(50);
        private List<GameHighscore> names = new List<GameHighscore>(50);

        #region Overrides
        public override void NotifyScores(PlayerIndex who)
        {
            uint worldPosition;
            // Only whether an entry exists matters here, and the position goes unused.
            GameHighscore highscore = BestEntry(who, ScorePeriod.World, false, out worldPosition);

            if (highscore != null)
            {
                // Sends the best world score with thousands separators, together with its level.
                PlatformInterface.Instance.SendToFriends(who, string.Format(LanguageManager.Texts["SCORE_NOTIFY_{0}_{1}"], highscore.Score.LongToString("#,0"), highscore.Level));
            }
            else
            {
                PlatformInterface.Instance.SendToFriends(who, LanguageManager.Texts["SCORE_NOTIFY"]);
            }

            // The award is unlocked after each notification, whether or not a score was found.
            AwardManager.Instance.UnlockAward(who, "care_package");
        }

        public override void CheckPrune(List<GameHighscore> scores, ScorePeriod period, bool isAggregate)
        {
            // Only aggregate boards get the one-entry-per-gamer rule; other boards use the base
            // pruning.
            if (isAggregate)
            {
                int max = MaxEntryCount(period);

                int maverickCount = 0;
                // Starting at -1 makes the first entry count as a range change, provided no range
                // has that value.
                ArcadePersistentGameData.Ranges lastRange = (ArcadePersistentGameData.Ranges)(-1);
                names.Clear();

                usedNames.Clear();
                // Counts reset when the range changes, so this assumes entries of one range are
                // contiguous. With max 2 and one range holding A, A, B, C, it keeps A and B: the
                // second A is a duplicate and C is the third new name.
                foreach (GameHighscore hs in scores)
                {
                    // Guest entries are never kept.
                    if (!hs.CompareGamer(Player.GuestName))
                    {
                        if (hs.Range != lastRange)
                        {
                            lastRange = hs.Range;
                            maverickCount = 0;
                            usedNames.Clear();
                        }

                        if (!usedNames.ContainsKey(hs.Gamer))
                        {
                            ++maverickCount;

                            if (maverickCount <= max)
                            {
                                names.Add(hs);
                                usedNames.Add(hs.Gamer, 1);
                            }
                        }
                    }
                }

                // names holds a subset of scores in the same order, so equal counts mean nothing
                // was dropped and the list is left as it is.
                if (names.Count != scores.Count)
                {
                    scores.Clear();
                    scores.AddRange(names);
                }
            }
            else
            {
                base.CheckPrune(scores, period, isAggregate);
            }
        }
        #endregion

        public ArcadePersistentGameData.Ranges RangeFilter
        {
            get
            {
                return rangeFilter;
            }

            set
            {
                rangeFilter = value;
            }
        }

        protected override int GetHighscores(List<GameHighscore> space, SearchMode searchMode, PlayerIndex playerIndex, ScorePeriod scorePeriod)
        {
            // The base fills tempList, its return value is discarded, and the count returned is
            // the number of entries matching the filter.
            base.GetHighscores(tempList, searchMode, playerIndex, scorePeriod);

            space.Clear();
            foreach (GameHighscore hs in tempList)
            {
                if (hs.Range == rangeFilter)
                {
                    space.Add(hs);
                }
            }

            return space.Count;
        }
        #region Best entries
        /// <summary>
        /// worldPosition is the zero-based count of same-range entries before the gamer's first
        /// match. When there is no match it returns null with a position of 0.
        /// </summary>
        public GameHighscore BestEntry(string gamertag, ScorePeriod period, bool isLocal, ArcadePersistentGameData.Ranges range, out uint worldPosition)
        {
            uint index = 0;
            foreach (GameHighscore hs in isLocal ? ScoreManager.LocalAggregateHighscores(period) : ScoreManager.AggregateHighscores(period))
            {
                if (hs.Range == range)
                {
                    if (hs.CompareGamer(gamertag))
                    {
                        worldPosition = index;
                        return hs;
                    }

                    ++index;
                }
            }

            worldPosition = 0;

            return null;
        }
        #endregion

        private List<GameHighscore> tempList = new List<GameHighscore>();

        #region Position
        /// <summary>
        /// Returns how many same-range entries rank ahead of the given score. nextScore is the last
        /// of those, the one to beat, and prevScore is the first entry at or below the score. For
        /// the range scores 300, 200, 100 and a score of 150, it returns 2 with nextScore 200 and
        /// prevScore 100. An equal score counts as below, so the new score is placed ahead of it.
        /// </summary>
        public int PositionForScore(ArcadePersistentGameData.Ranges mode, long score, ScorePeriod scorePeriod, out GameHighscore nextScore, out GameHighscore prevScore)
        {
            int result = 0;
            nextScore = null;
            var board = ScoreManager.AggregateHighscores(scorePeriod);

            for (int i = 0; i < board.Count; ++i)
            {
                GameHighscore hs = board[i];

                if (hs.Range == mode)
                {
                    if (!Highscore.ReverseOrder)
                    {
                        if (hs.Score <= score)
                        {
                            prevScore = hs;
                            return result;
                        }
                    }
                    else
                    {
                        if (hs.Score >= score)
                        {
                            prevScore = hs;
                            return result;
                        }
                    }

                    nextScore = hs;
                    ++result;
                }
            }

            // When no same-range entry is at or below the score, prevScore is null and the result
            // is the number of entries in that range.
            prevScore = null;
            return result;
        }
        #endregion
    }
}
