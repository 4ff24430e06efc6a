/*
 * Plays arcade stages through GameHost, aiming with closed-loop stick input that reads the
 * player's yaw and pitch each step and fires once the aim settles. StartShortRange leaves round 1
 * playing; Shoot aims at one point; PlayRound repeats knife, reload, wait or shoot until the stage
 * is no longer playable. Tests check scoring, round results, pause timing, pad controls and the
 * trial limit, and two tests exercise NextBar and a bare Stage without any host. Wait counts are
 * update ticks, 60 per second, as the reload wait in PlayRound shows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FiringRange2.Items.Game.HUD;
using FiringRange2.Logic;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Logic.Stage;
using FiringRange2.Sections;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Stats;
using Quasar.Meshes;
using Xunit;
using Stage = FiringRange2.Logic.Stage.Stage;

namespace FiringRange2.Tests
{
    public class StageTests
    {
        /// <summary>Main menu → Single player → Short range, then A on the round details: round 1 is playing.</summary>
        static Stage StartShortRange(GameHost host)
        {
            // Start reaches the main menu, A picks Single player, A picks the short range, and
            // after the round details A starts round 1.
            host.Send("Start\nwait 30\nA\nwait 5\nA\nwait 70\nA");
            Assert.IsType<StageSection>(BaseGame.Instance.CurrentGameSection);
            Stage stage = ((ArcadeGameData)GameManager.CurrentGame).Stage;
            Assert.True(stage.IsInPlayableState);
            return stage;
        }

        /// <summary>Turns the right stick until the aim rests on the point, then pulls RT.</summary>
        static string Shoot(GameHost host, Stage stage, Func<Vector3> point)
        {
            // At most 300 correction steps, stopping early if the round ends; the point is
            // recomputed every step because targets move.
            for (int i = 0; i < 300 && stage.IsInPlayableState; i++)
            {
                Vector3 d = point() - GameGlobals.PlayerPosition;
                // Desired yaw is atan2(-dx, -dz), so a point straight ahead on -Z is yaw 0; pitch
                // is atan2(dy, horizontal distance). Example: d = (0, 0, -6) gives (0, 0), and the
                // error is minus the current YawPitch.
                Vector2 error = new Vector2((float)Math.Atan2(-d.X, -d.Z), (float)Math.Atan2(d.Y, Math.Sqrt(d.X * d.X + d.Z * d.Z))) - stage.Player.YawPitch;
                // Within 0.004 radians the aim counts as on target.
                if (error.Length() < 0.004f)
                    break;
                // A positive yaw turns left, so the stick goes right to lower it.
                host.Send(string.Format(CultureInfo.InvariantCulture, "rstick {0} {1}", Stick(-error.X), Stick(error.Y)));
            }
            // The stick is centred before RT so the aim doesn't drift during the shot; the
            // returned screen shows the hit feedback.
            return host.Send("rstick 0 0\nRT");
        }

        static float Stick(float error)
        {
            // Below 0.002 the stick rests; otherwise it pushes with a floor of 0.3 plus 20 per
            // radian, capped at 1. Example: an error of 0.01 gives 0.5, and 0.035 or more gives
            // full deflection.
            return Math.Abs(error) < 0.002f ? 0f : Math.Sign(error) * Math.Min(1f, 0.3f + Math.Abs(error) * 20f);
        }

        /// <summary>Plays until the round ends: knifes knife targets, reloads when empty, shoots the others (not pistol targets with the primary weapon).</summary>
        static void PlayRound(GameHost host, Stage stage)
        {
            // Each pass takes the first case that applies: knife a knife target, reload an empty
            // weapon, idle a tick if nothing is shootable, else shoot.
            while (stage.IsInPlayableState)
            {
                Weapon weapon = stage.Player.CurrentWeapon;
                // Pistol targets are skipped while the primary weapon is out.
                Target target = stage.Targets.FirstOrDefault(t => !t.IsKnife && !(t.TargetType == TargetManager.TargetTypes.Pistol && weapon.IsPrimary));
                if (stage.Targets.Any(t => t.IsKnife))
                    host.Send("RS\nwait 20");
                else if (weapon.RemainingBullets == 0)
                    host.Send("X\nwait " + (weapon.ReloadTime * 60 / 1000 + 2));
                else if (target == null)
                    host.Send("wait 1");
                else
                {
                    // Soldier targets are aimed at their offset scoring zone, not their origin.
                    Shoot(host, stage, () => target.IsSoldier ? target.Position + new Vector3(GameGlobals.TargetSoldier_BigTargetPos, 0) : target.Position);
                    host.Send("wait 15");
                }
            }
        }

        [Fact]
        public void ARoundWithHitsScoresAndAPassedRoundContinues()
        {
            using (GameHost host = new GameHost())
            {
                Stage stage = StartShortRange(host);
                int points = 0, combo = 0;
                // Keeps the points and combo of the latest scoring hit.
                stage.OnTargetScore += (s, t, p, c) => { points = p; combo = c; };
                host.Send("wait 80");
                // After 80 ticks round 1 has exactly one target up.
                Target target = stage.Targets.Single();
                string screen = Shoot(host, stage, () => target.Position);
                Assert.Equal(1, stage.TargetManager.TargetsHit);
                Assert.InRange(points, 200, 1000);
                // For this first hit the round score is points times combo.
                Assert.Equal(points * combo, stage.TargetManager.RoundScore);
                // The popup shows "+points", with "xcombo" only when the combo is above 1.
                Assert.Contains("+" + points + (combo > 1 ? "x" + combo : "") + "\n", screen);
                Assert.Contains("  " + points * combo + "\n", screen);

                PlayRound(host, stage);
                int score = stage.TargetManager.RoundScore, hits = stage.TargetManager.TargetsHit;
                Assert.True(stage.TargetManager.RoundPassed, "round score " + score);
                StatsManager.PlayerProgress stats = StatsManager.Instance.GetPlayerProgress(PlayerIndex.One);
                Assert.True(stage.TargetManager.MaxCombo > 1);
                Assert.Equal(stage.TargetManager.MaxCombo, stats.GetStat("max_combo").Progress);
                Assert.Equal(1, stats.GetStat("won_rounds").Progress);
                Assert.Equal(1, Quasar.GameUtils.Awards.AwardManager.Instance.GetProgress(PlayerIndex.One, "veteran"));
                // 190 ticks reach the round results screen.
                screen = host.Send("wait 190");
                Assert.Contains("Round 1 Completed", screen);
                Assert.Contains(score.ToString("N0", CultureInfo.InvariantCulture), screen);
                Assert.Contains("(A) OK (Y) Retry", screen);

                screen = host.Send("A\nwait 70");
                Assert.Contains("Round 2", screen);
                // The stage total carries round 1's score into round 2.
                Assert.Equal(score, ((ArcadeGameData)GameManager.CurrentGame).Score);
                // CurrentRound is zero-based: 1 is the second round.
                Assert.Equal(1, stage.TargetManager.CurrentRound);
                // Money grows by one per target hit.
                Assert.Equal(hits, ((ArcadePersistentGameData)GameManager.PersistentData).UnlockData.Money);

                // Round 2 has the SMG: RT held fires on.
                host.Send("A\nRT 30");
                // Holding RT for 30 ticks fires several rounds, not one.
                Assert.InRange(stage.Player.CurrentWeapon.RemainingBullets, 20, 25);

                // Pause → Exit → OK finishes the stage: the total is the player's best on the short range.
                ArcadeGameData game = (ArcadeGameData)GameManager.CurrentGame;
                // Down, Down, A picks Exit from the pause menu, and the second A confirms it.
                screen = host.Send("Start\nDown\nDown\nA\nA");
                Assert.Contains("Exit the stage?", screen);
                Assert.IsType<MainMenuSection>(BaseGame.Instance.CurrentGameSection);
                Assert.True(stage.IsFinished);
                uint position;
                FiringRange2.Scores.GameHighscore best = FiringRange2.Scores.GameScoreManager.Instance.ScoreOrganizer.BestEntry("Player1", ScorePeriod.AllTime, true, ArcadePersistentGameData.Ranges.Short, out position);
                Assert.Equal(game.Score, best.Score);
                Assert.True(best.Score >= score);
                // The stage ended during round 2, so the entry records level 2.
                Assert.Equal(2, best.Level);
            }
        }

        [Fact]
        public void AFailedRoundRetriesOrExitsAndPauseStopsTheClock()
        {
            using (GameHost host = new GameHost())
            {
                Stage stage = StartShortRange(host);
                // Pauses 30 ticks into round 1; the menu opens on Resume.
                string screen = host.Send("wait 30\nStart");
                Assert.Contains("> RESUME", screen);
                int left = stage.TargetManager.RoundTimeleft;
                host.Send("wait 120");
                // A paused round's clock does not move.
                Assert.Equal(left, stage.TargetManager.RoundTimeleft);
                host.Send("B\nwait 60");
                // RoundTimeleft is in milliseconds: 60 running ticks take about 1000, with 20
                // either way.
                Assert.InRange(stage.TargetManager.RoundTimeleft, left - 1020, left - 980);

                // Pause → Retry shows the round details again; Exit asks first and Cancel keeps the stage.
                Assert.Contains("Round 1", host.Send("Start\nDown\nA"));
                // Retry returns the round to its starting state.
                Assert.Equal(StageState.RoundStarting, stage.StageState);
                host.Send("wait 70\nA");
                // The menu keeps its focus on Retry.
                Assert.Contains("Exit the stage?", host.Send("Start\nDown\nA"));
                // B closes the prompt and B again resumes the round.
                host.Send("B\nB");
                Assert.True(stage.IsInPlayableState);

                // No shots are fired, so the round runs out of time and fails.
                screen = host.Send("wait 3600");
                Assert.Contains("Round 1 Failed", screen);
                screen = host.Send("wait 180");
                // Both the score summary and the shot statistics appear on the failed round's
                // results.
                foreach (string text in new[] { "Your Score", "Goal Score", "10,000", "TOTAL SCORE", "Shots Fired", "Reloads", "Accuracy", "Bullseye Accuracy", "Targets Hit", "Targets Missed", "(A) Retry (B) Exit" })
                    Assert.Contains(text, screen);

                host.Send("A\nwait 70\nA");
                // Retrying a failed round stays on round 1 (index 0).
                Assert.Equal(0, stage.TargetManager.CurrentRound);
                Assert.True(stage.IsInPlayableState);
                host.Send("wait 3600\nwait 180\nB");
                Assert.IsType<MainMenuSection>(BaseGame.Instance.CurrentGameSection);
                StatsManager.PlayerProgress stats = StatsManager.Instance.GetPlayerProgress(PlayerIndex.One);
                // Each failed attempt counts as both a played and a failed round.
                Assert.Equal(2, stats.GetStat("failed_rounds").Progress);
                Assert.Equal(2, stats.GetStat("played_rounds").Progress);
            }
        }

        [Fact]
        public void ThePadDrivesThePlayer()
        {
            using (GameHost host = new GameHost())
            {
                // Long range: the sniper rifle first, the pistol second.
                host.Send("Start\nwait 30\nA\nwait 5\nDown\nA\nwait 70\nA\nwait 2");
                Player player = ((ArcadeGameData)GameManager.CurrentGame).Stage.Player;
                // Both sticks are pushed briefly, then the resulting yaw and pitch are checked.
                host.Send("lstick 1 0\nwait 10\nlstick 0 0\nrstick 0 1\nwait 10\nrstick 0 0");
                Assert.True(player.YawPitch.X < -0.1f && player.YawPitch.Y > 0.1f);

                // LT held zooms; LS pressed at full zoom holds the breath until it is let go.
                host.Send("hold LT\nwait 40\nhold LS\nwait 10");
                Assert.True(player.IsZoomed && player.IsHoldingBreath);
                host.Send("release LS");
                Assert.False(player.IsHoldingBreath);
                // A semi-automatic weapon fires once per press, however long RT is held.
                host.Send("RT 80\nrelease LT\nwait 1");
                Assert.False(player.IsZoomed);
                // 80 ticks of RT spent a single round.
                Assert.Equal(4, player.CurrentWeapon.RemainingBullets);

                host.Send("X");
                Assert.Equal(Weapon.WeaponState.Reloading, player.CurrentWeapon.State);
                // Y switches weapons even while reloading.
                host.Send("Y\nwait 20\nA");
                Assert.Same(player.SecondaryWeapon, player.CurrentWeapon);
                // The pistol comes up with a full magazine.
                Assert.Equal(11, player.CurrentWeapon.RemainingBullets);
                host.Send("RS");
                Assert.Equal(Player.PlayerState.Knifing, player.State);
            }
        }

        [Fact]
        public void TheHeatBarFillsOneCellPerEighthUpToTheTop()
        {
            NextBar bar = new NextBar(true);
            // 0.25 of eight cells is 2 red cells; full progress fills all 8.
            Assert.Equal(2, RedCells(bar, 0.25f));
            Assert.Equal(8, RedCells(bar, 1f));
        }

        static int RedCells(NextBar bar, float progress)
        {
            bar.UpdateProgress(progress);
            // The cells are read by reflection from the mesh's private rectangles list; red means
            // a diffuse of (1, 0, 0, 1).
            var cells = (List<RectangleListMesh.RectangleData>)typeof(RectangleListMesh).GetField("rectangles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bar.Mesh);
            return cells.Count(c => c.Diffuse == new Vector4(1, 0, 0, 1));
        }

        [Fact]
        public void ATargetPastItsTimeLeavesOnTheNextUpdateAndComesBackLiveWhenReused()
        {
            // A Stage with no game or host, so targets are driven by direct calls.
            Stage stage = new Stage(Stage.PlayModes.Standard);
            int removed = 0;
            stage.OnTargetRemoved += (s, t) => removed++;
            stage.SpawnTarget(new Vector3(0, 1.65f, -6), Vector3.Zero, TargetManager.TargetTypes.Standard, 4000, 0);
            Target target = stage.Targets.Single();
            // Marks the target as expired; removal waits for the next Update.
            stage.TargetTimeExceeded(target);
            stage.Update();
            Assert.Equal(1, removed);
            Assert.Empty(stage.Targets);
            // The removed target is released, not thrown away.
            Assert.True(target.Released);

            // The next spawn reuses the released instance: the same object comes back live as a
            // small target.
            stage.SpawnTarget(new Vector3(1, 1, -16), Vector3.Zero, TargetManager.TargetTypes.Small, 4000, 1);
            Assert.False(target.Released);
            Assert.True(target.IsSmall);
        }

        [Fact]
        public void TheTrialStopsWhenATargetBreaksInTheFourthRound()
        {
            // These GameHost arguments give the trial, whose limit shows in round 4.
            using (GameHost host = new GameHost())
            {
                Stage stage = StartShortRange(host);
                for (int round = 0; round < 3; round++)
                {
                    PlayRound(host, stage);
                    Assert.True(stage.TargetManager.RoundPassed, "round " + round + " score " + stage.TargetManager.RoundScore);
                    // Leaves the results, then starts the next round from its details.
                    host.Send("wait 190\nA\nwait 70\nA");
                }
                // Index 3 is the fourth round.
                Assert.Equal(3, stage.TargetManager.CurrentRound);
                // Only screen output after this mark is searched, so earlier text cannot satisfy
                // the assert.
                int mark = host.Screen.Length;
                PlayRound(host, stage);
                // The first break in round 4 pauses the stage.
                Assert.True(stage.IsPaused);
                Assert.Equal(1, stage.TargetManager.TargetsHit);
                Assert.Contains("The trial is over.", host.Screen.Substring(mark));

                // OK tries the purchase, which stays unpaid: the prompt comes back; Cancel leaves the stage.
                host.Send("wait 30\nA\nwait 40");
                // Only the text after the last "==" in the screen log is checked, so the prompt
                // must have come back.
                Assert.Contains("The trial is over.", host.Screen.Substring(host.Screen.LastIndexOf("==")));
                Assert.True(stage.IsPaused);
                // B cancels the prompt and leaves the stage for the main menu.
                host.Send("B");
                Assert.IsType<MainMenuSection>(BaseGame.Instance.CurrentGameSection);
            }
        }
    }
}
