/*
 * Plays or seeds data through GameHost, then calls Restart so a second boot reads back what the
 * first saved, and checks the menus, the high score tables, the stats pages and the shop.
 * PlayRound gives a round with one miss and one hit, so accuracy, money and score are known in
 * later asserts. The last two tests check the unlock file's fallback order and the board ordering
 * without playing.
 */
using System;
using System.IO;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Logic.Stage;
using FiringRange2.Scores;
using FiringRange2.Sections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Stats;
using Quasar.GameUtils.Storage;
using Xunit;

namespace FiringRange2.Tests
{
    /// <summary>Scores, awards, stats and unlocks kept in the save folder and shown at the next start.</summary>
    public class ScoreTests
    {
        // Full-version main menu: Single player, Multiplayer, Customize, Settings, High scores, Extras, Exit.
        private const string ToMenu = "Start\nwait 30";

        /// <summary>
        /// From the main menu plays the short range: one missed shot, then one target broken through
        /// the stage's own objects, then leaves by the round results (round over) or the pause menu.
        /// </summary>
        private static long PlayRound(GameHost host, bool toRoundEnd)
        {
            // Enters Single player on the short range and starts the round; RT then fires once at
            // nothing, which is the missed shot.
            host.Send("A\nwait 10\nA\nwait 400\nA\nwait 20\nRT");
            Stage stage = ((ArcadeGameData)GameManager.CurrentGame).Stage;
            // Up to 20 tries, 30 ticks apart: each breaks the first target whose Break succeeds at
            // its own position, and the loop ends once the round score turns positive, so exactly
            // one hit counts.
            for (int i = 0; i < 20 && stage.TargetManager.RoundScore == 0; i++)
            {
                host.Send("wait 30");
                foreach (Target target in stage.Targets)
                    if (target.Break(target.Position))
                        break;
            }
            long score = stage.TargetManager.RoundScore;
            Assert.True(score > 0);
            // The round-end path waits out the round and leaves its results with B; the other path
            // pauses and picks Exit, then confirms. Both must reach the main menu.
            host.Send(toRoundEnd ? "wait 4000\nB\nwait 30" : "Start\nDown\nDown\nA\nA\nwait 30");
            Assert.IsType<MainMenuSection>(BaseGame.Instance.CurrentGameSection);
            return score;
        }

        private static ArcadePersistentGameData Data
        {
            get { return (ArcadePersistentGameData)GameManager.PersistentData; }
        }

        [Fact]
        public void StageScoreIsSavedAndShownInTheTableForItsRangeAndPeriod()
        {
            using (GameHost host = new GameHost(null, true))
            {
                host.Send(ToMenu);
                long score = PlayRound(host, false);
                // Restart reboots from the same save folder, so the table below comes from disk.
                host.Restart();
                // Four Downs reach High scores, the fifth item, then A opens the short range,
                // all-time table.
                string table = host.Send(ToMenu + "\nDown\nDown\nDown\nDown\nA\nwait 5\nA\nwait 5");
                Assert.IsType<HighScoresSection>(BaseGame.Instance.CurrentGameSection);
                // The row reads position 1, the score with thousands separators, the player, level
                // 1, the range and the period.
                Assert.Contains("  1\n  " + score.ToString("#,0") + "\n  Player1\n  1\n  SHORT RANGE\n  All Time", table);
                // RT moves to the next period; the same entry is also in the monthly table.
                Assert.Contains("Player1\n  1\n  SHORT RANGE\n  Monthly", host.Send("RT"));
                string longRange = host.Send("B\nwait 5\nRight\nA\nwait 5");
                Assert.Contains("LONG RANGE\n  All Time", longRange);
                // A short range score never appears on the long range board.
                Assert.DoesNotContain("Player1", longRange);
                host.Send("B\nwait 5");
                Assert.IsType<HighscoresSelectSection>(BaseGame.Instance.CurrentGameSection);
            }
        }

        [Fact]
        public void RoundResultsShowInTheStatsPanelAndUnderExtrasAfterARestart()
        {
            using (GameHost host = new GameHost(null, true))
            {
                host.Send(ToMenu);
                long score = PlayRound(host, true);
                // Adds one won battle so the rank and victory counters on the main menu have
                // something to show after the restart.
                Data.PastBattles.AddPastBattle(new PastBattles.PastBattleEntry(DateTime.Now, "Rival", 1000, 2, 1,
                    Weapon.WeaponTypes.Pistol, ArcadePersistentGameData.LightSettings.Day));
                Data.PastBattles.UpdateRank(1000, 1);
                host.Restart();
                string menu = host.Send(ToMenu);
                // One miss and one hit give 50.00% accuracy, and the one hit earns 1 money.
                Assert.Contains("Play Time\n  00H 01M\n  Money\n  1\n  Accuracy\n  50.00%\n  SHORT RANGE\n  Best Score\n  "
                    + score.ToString("#,0") + "\n  Ranking\n  1st", menu);
                Assert.Contains("Rank Points\n  1,005\n  Victories / Defeats\n  1/0", menu);
                // Five Downs reach Extras, the sixth item; the second entry lists awards with
                // their progress.
                Assert.Contains("[ ] Lumberjack (1/1000)", host.Send("Down\nDown\nDown\nDown\nDown\nA\nwait 5\nDown\nA\nwait 5"));
                string stats = host.Send("B\nwait 5\nDown\nDown\nA\nwait 5");
                Assert.Contains("Rounds Played: 1", stats);
                // Stats count shots as hits over fired: 1/2.
                Assert.Contains("Accuracy: 1/2", stats);
            }
        }

        [Fact]
        public void UnlocksAreSavedInTheFullVersionOnlyAndReadBack()
        {
            // Shop: Pistol category, buy and equip the Revolver (100), then its Woodland camo (50).
            const string buy = "Down\nDown\nA\nwait 5\nA\nRight\nA\nA\nRight\nA\nwait 5\nB\nB\nB\nwait 5";
            using (GameHost host = new GameHost(null, true))
            {
                host.Send(ToMenu);
                // 160 money pays the Revolver (100) and its camo (50), leaving the 10 checked
                // after the restart.
                Data.UnlockData.IncMoney(160);
                host.Send(buy);
                host.Restart();
                Assert.Contains("Money: 10\n  Revolver", host.Send(ToMenu + "\nDown\nDown\nA\nwait 5\nA\nwait 5"));
                UnlockData.WeaponUnlockData revolver = Data.UnlockData.GetWeaponCategory(Weapon.WeaponTypes.Pistol).CurrentWeapon;
                Assert.Equal("Woodland", revolver.CurrentSkin.Name);
                Assert.True(revolver.IsUnlocked && revolver.CurrentSkin.IsUnlocked);
            }
            // In the trial (second argument false) money can be gained but is not saved.
            using (GameHost host = new GameHost(null, false))
            {
                host.Send(ToMenu);
                Data.UnlockData.IncMoney(160);
                host.End();
                // Ending the trial game writes no unlock file at all, so the restart shows 0
                // money.
                Assert.False(File.Exists(Path.Combine(host.SaveFolder, FiringRange2Game.ContainerName, "unlock_data.xml")));
                host.Restart();
                Assert.Contains("Money\n  0", host.Send(ToMenu));
            }
        }

        [Fact]
        public void UnlockDataLoadsTheMainFileThenTheBackupThenDefaults()
        {
            // A fresh folder per run, so files from other tests cannot be loaded.
            string folder = Path.Combine(Path.GetTempPath(), "fr2-tests-" + Guid.NewGuid().ToString("N"));
            string container = Path.Combine(folder, FiringRange2Game.ContainerName);
            // Each case is the main file, the backup file and the money expected: a readable main
            // file wins (30), an unclosed main falls back to the backup (70), and both unclosed
            // gives the default 0.
            string[][] cases =
            {
                new[] { "<Unlock money=\"30\"><Weapons /></Unlock>", "<Unlock money=\"70\"><Weapons /></Unlock>", "30" },
                new[] { "<Unlock money=\"30\">", "<Unlock money=\"70\"><Weapons /></Unlock>", "70" },
                new[] { "<Unlock money=\"30\">", "<Unlock money=\"70\">", "0" },
            };
            foreach (string[] files in cases)
            {
                // Each run deletes the folder when it ends.
                Directory.CreateDirectory(container);
                File.WriteAllText(Path.Combine(container, "unlock_data.xml"), files[0]);
                File.WriteAllText(Path.Combine(container, "unlock_backup.xml"), files[1]);
                using (GameHost host = new GameHost(folder, false))
                {
                    // The trailing newline stops "30" from matching a longer value that starts
                    // with it.
                    Assert.Contains("Money\n  " + files[2] + "\n", host.Send(ToMenu));
                }
            }
        }

        [Fact]
        public void BoardsKeepEachPlayersBestPerRangeOrderedByRangeScoreThenLevel()
        {
            using (new GameHost(null, true))
            {
                GameScoreManager manager = GameScoreManager.Instance;
                // Ann's second short range score (200) is lower than her 500, so only the 500 is
                // kept.
                foreach (GameHighscore score in new[] {
                    new GameHighscore("Ann", DateTime.Now, 1, 500, ArcadePersistentGameData.Ranges.Short, true),
                    new GameHighscore("Bob", DateTime.Now, 2, 900, ArcadePersistentGameData.Ranges.Short, true),
                    new GameHighscore("Cid", DateTime.Now, 3, 500, ArcadePersistentGameData.Ranges.Short, true),
                    new GameHighscore("Ann", DateTime.Now, 1, 200, ArcadePersistentGameData.Ranges.Short, true),
                    new GameHighscore("Ann", DateTime.Now, 1, 100, ArcadePersistentGameData.Ranges.Long, true) })
                    manager.SetNewScore(score);
                // The order shows the long range entry first, then short range by score (Bob 900),
                // and for the tied 500s the higher level first (Cid, level 3, before Ann, level
                // 1).
                Assert.Equal("Ann100 Bob900 Cid500 Ann500", string.Join(" ", manager.AggregateHighscores(ScorePeriod.All).ConvertAll(e => e.Gamer + e.Score)));
            }
        }
    }
}
