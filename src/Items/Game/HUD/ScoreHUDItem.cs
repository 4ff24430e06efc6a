/*
 * Shows the running total score, a leaderboard rank and the next higher entry to beat while the
 * stage is playable. Each update adds the current round score to the game's stored score and asks
 * the score organizer where that total ranks for the current period. When the player would be
 * first, it steps the period down toward ScorePeriod.All. A bar shows progress from the entry
 * below to the entry above, and the rank title names the period actually in use.
 */
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Logic.Stage;
using FiringRange2.Scores;
using FiringRange2.Template;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Scores;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes.Text;

namespace FiringRange2.Items.Game.HUD
{
    class ScoreHUDItem : RenderItem
    {
        Stage stage;

        TextMesh rankTitle;
        TextMesh rank;

        TextMesh totalScore;

        TextMesh nextGamer;
        TextMesh nextScore;

        NextBar nextBar;

        /// <summary>
        /// The period is kept across updates. It starts at Daily and is only ever decreased, so
        /// once the player reaches first place in a period, later updates never go back to that
        /// period.
        /// </summary>
        ScorePeriod lastPeriod = ScorePeriod.Daily;

        public ScoreHUDItem(Stage stage)
        {
            this.stage = stage;

            // Scores

            TextMesh total = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.5f, new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15, -Camera2D.PseudoBackBufferHeight * 0.45f + 145)));
            total.Text = LanguageExtender.Translate("TOTAL_SCORE_CAPS");
            addMesh(total);

            totalScore = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.5f, new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15, -Camera2D.PseudoBackBufferHeight * 0.45f + 122)), 40, true);
            addMesh(totalScore);

            rankTitle = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.5f, new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15, -Camera2D.PseudoBackBufferHeight * 0.45f + 85)));
            addMesh(rankTitle);

            rank = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.5f, new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15, -Camera2D.PseudoBackBufferHeight * 0.45f + 62)), 40, true);
            addMesh(rank);

            // The next-entry texts are moved a further 5 + 166 units in x, beside nextBar, which
            // starts at an x offset of 12.
            nextGamer = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.5f, new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15 + 5 + 166, -Camera2D.PseudoBackBufferHeight * 0.45f + 45)));
            addMesh(nextGamer);

            nextScore = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(0.5f, new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15 + 5 + 166, -Camera2D.PseudoBackBufferHeight * 0.45f + 15)), 40, true);
            addMesh(nextScore);

            nextBar = new NextBar(false);
            nextBar.Transform.Translation = new Vector3(-Camera2D.PseudoBackBufferWidth * 0.45f + 12, -Camera2D.PseudoBackBufferHeight * 0.45f + 15, 0f);
            addChild(nextBar);
        }

        protected override void DoUpdate()
        {
            // Accomodate into whether or not playable state
            Visible = stage.IsInPlayableState;

            if (Visible)
            {
                // Both casts are used without null checks, so this item needs arcade game data and
                // arcade persistent data.
                ArcadeGameData data = GameManager.CurrentGame as ArcadeGameData;
                ArcadePersistentGameData persistentData = GameManager.PersistentData as ArcadePersistentGameData;

                // Update the total score text
                totalScore.StringBuilder.Length = 0;

                // The total is the stored game score plus the current round score, for example
                // 5,000 + 750 = 5,750. Both the rank and the bar use this total.
                long myScore = data.Score + stage.TargetManager.RoundScore;
                totalScore.StringBuilder.AppendNumber(myScore, AppendNumberOptions.ThousandsSeparator);

                // Find the next guy
                GameHighscore next, previous;
                // The returned position starts at zero, so adding 1 gives a rank where 1 is the
                // top. The call also gives next, the entry whose score is the upper benchmark, and
                // previous, the entry whose score is the lower one.
                int myRank = GameScoreManager.Instance.ScoreOrganizer.PositionForScore(persistentData.Range, myScore, lastPeriod, out next, out previous) + 1;

                // While the player ranks first in a period, the period steps down one enum value
                // and the query runs again, stopping at All.
                while (myRank == 1 && lastPeriod > ScorePeriod.All)
                {
                    lastPeriod = (ScorePeriod)((int)lastPeriod - 1);
                    myRank = GameScoreManager.Instance.ScoreOrganizer.PositionForScore(persistentData.Range, myScore, lastPeriod, out next, out previous) + 1;
                }

                // A null next means there is no higher entry to show, so the texts are cleared and
                // the bar is hidden.
                if (next != null)
                {
                    nextGamer.Text = next.Gamer;

                    nextScore.StringBuilder.Length = 0;
                    nextScore.StringBuilder.AppendNumber(next.Score, AppendNumberOptions.ThousandsSeparator);

                    long nextBenchmark = next.Score;
                    // With no lower entry, progress is measured from a score of 0.
                    long previousBenchmark = 0;

                    if (previous != null)
                    {
                        previousBenchmark = previous.Score;
                    }

                    // Example: previous is 1,000, next is 3,000 and my score is 2,500, which gives
                    // (2,500 - 1,000) / 2,000 = 0.75.
                    long totalDifference = nextBenchmark - previousBenchmark;

                    if (totalDifference > 0)
                    {
                        float progress = (float)(myScore - previousBenchmark) / (float)totalDifference;

                        nextBar.UpdateProgress(progress);
                    }
                    else
                    {
                        // When next does not exceed previous, the bar is shown full instead of
                        // dividing by zero or a negative amount.
                        nextBar.UpdateProgress(1f);
                    }

                    nextBar.Visible = true;
                }
                else
                {
                    nextScore.Text = "";
                    nextGamer.Text = "";

                    nextBar.Visible = false;
                }

                // Rank title
                switch (lastPeriod)
                {
                    case ScorePeriod.All:
                        rankTitle.Text = LanguageExtender.Translate("HUD_WORLDPOS");
                        break;

                    case ScorePeriod.Daily:
                        rankTitle.Text = LanguageExtender.Translate("HUD_WORLDPOS_DAILY");
                        break;

                    case ScorePeriod.Monthly:
                        rankTitle.Text = LanguageExtender.Translate("HUD_WORLDPOS_MONTHLY");
                        break;

                    case ScorePeriod.Weekly:
                        rankTitle.Text = LanguageExtender.Translate("HUD_WORLDPOS_WEEKLY");
                        break;
                }

                // Rank
                rank.StringBuilder.Length = 0;
                rank.StringBuilder.AppendNumber(myRank, AppendNumberOptions.ThousandsSeparator);
                // The rank number is rebuilt on each update, and GameMath.OrdinalFor then writes
                // into the same builder after the number.
                GameMath.OrdinalFor(myRank, rank.StringBuilder);
            }
            
            base.DoUpdate();
        }
    }
}
