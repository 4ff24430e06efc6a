/*
 * Drives the game with scripted input through GameHost and checks each resulting screen in two
 * ways: by the type of the current game section and by substrings of its text description. The
 * scripts are newline-separated commands such as button names and "wait" lines. The screens
 * checked are the main menu, its trial-only notices, the exit dialogs, the shop in trial and full
 * versions, settings that must survive a restart, and the extras screens with their awards. The
 * settings are static, so ResetSettings runs before and after every test to keep tests from seeing
 * each other's changes.
 */
using System;
using System.IO;
using FiringRange2.Config;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Scores;
using FiringRange2.Sections;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.OtherGames;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.XBLIG.Game;
using Xunit;
using Player = FiringRange2.Logic.Stage.Player;

namespace FiringRange2.Tests
{
    public class MenuTests : IDisposable
    {
        // Main menu entries (trial: Single player, Unlock, Multiplayer, Customize, Settings, High scores, Extras, Exit).
        private const string ToMenu = "Start\nwait 30";
        /// <summary>
        /// The step counts fit the trial menu listed above, and the menu wraps. Three Downs from
        /// Single player (index 0) reach Customize (index 3), which opens the shop. Four Downs
        /// reach Settings (index 4). Two Ups go Exit (7), then Extras (6). In the full version
        /// Unlock is missing, so Shop and Settings land one entry too far; only Extras still works
        /// there.
        /// </summary>
        private const string Shop = "Down\nDown\nDown\nA";
        private const string Settings = "Down\nDown\nDown\nDown\nA";
        private const string Extras = "Up\nUp\nA";

        /// <summary>The settings live in statics: each test starts from the defaults and leaves them.</summary>
        public MenuTests()
        {
            ResetSettings();
        }

        /// <summary>
        /// xUnit calls Dispose after each test, so the defaults are back before any other test
        /// class touches the shared statics.
        /// </summary>
        public void Dispose()
        {
            ResetSettings();
        }

        /// <summary>
        /// Type checks on this value tell which screen input has reached, independent of its
        /// wording.
        /// </summary>
        private static object Section { get { return BaseGame.Instance.CurrentGameSection; } }

        /// <summary>
        /// Tests search this text for substrings. An entry prefixed "&gt; " is the one the cursor
        /// is on, as the traces below show, for example "&gt; SETTING: Night" after moving to that
        /// line.
        /// </summary>
        private static string Now { get { return TextScreen.Describe(BaseGame.Instance.CurrentGameSection); } }

        /// <summary>
        /// Down, Down from Single player reaches Multiplayer (index 2), which only shows a trial
        /// notice. A closes it and leaves the cursor there. Three more Downs reach High scores
        /// (index 5). B, then four Ups, returns to Unlock (index 1).
        /// </summary>
        [Fact]
        public void MainMenuEntriesLeadWhereTheirCodeSays()
        {
            using (GameHost host = new GameHost())
            {
                host.Send(ToMenu + "\nA");
                Assert.IsType<SinglePlayerSection>(Section);
                Assert.Contains("SHORT RANGE", Now);
                Assert.Contains("SETTING: Day", Now);
                host.Send("Down\nDown\nRight");
                Assert.Contains("> SETTING: Night", Now);
                host.Send("B");
                Assert.IsType<MainMenuSection>(Section);

                host.Send("Down\nDown\nA");
                Assert.Contains("Multiplayer is not available in the trial version", Now);
                host.Send("A");
                Assert.Contains("> MULTIPLAYER", Now);
                host.Send("Down\nDown\nDown\nA");
                Assert.Contains("High scores are not available in the trial version", Now);
                host.Send("B\nUp\nUp\nUp\nUp\nA");
                Assert.Contains("> UNLOCK FULL GAME", Now);

                // From Unlock, two Downs reach Customize, which opens ShopSection. Settings and
                // Extras are then reached from the menu's top through the constants.
                host.Send("Down\nDown\nA");
                Assert.IsType<ShopSection>(Section);
                host.Send("B\n" + Settings);
                Assert.IsType<SettingsSection>(Section);
                host.Send("B\n" + Extras);
                Assert.IsType<ExtrasSection>(Section);
                host.Send("B");
                // Leaving the trial is switched live. The next input already shows a menu without
                // the Unlock entry.
                PlatformInterface.Instance.IsTrial = false;
                host.Send("Down");
                Assert.DoesNotContain("UNLOCK", Now);
                Assert.Contains("> MULTIPLAYER", Now);
                // B on the main menu goes back to the splash section, not out of the game.
                host.Send("B");
                Assert.IsType<FiringRangeSplashSection>(Section);
            }
        }

        [Fact]
        public void ExitShowsTheTrialNoticeThenTheConfirmationAndDialogsTakeTheInput()
        {
            using (GameHost host = new GameHost())
            {
                // Up wraps to Exit, and A shows the trial notice. The Down and B that follow are
                // taken by that dialog, so the notice is still on screen afterwards.
                host.Send(ToMenu + "\nUp\nA\nDown\nB");
                Assert.Contains("Thanks for playing the trial version!", Now);
                host.Send("A");
                Assert.Contains("Are you sure you want to exit the game?", Now);
                // B on the confirmation cancels: the menu returns with Exit still selected and the
                // game still running.
                host.Send("B");
                Assert.Contains("> EXIT", Now);
                Assert.False(host.Game.Finished);

                // Exit, trial notice, confirmation: three As finish the game. After that, input no
                // longer moves the cursor, as the Down below shows.
                host.Send("A\nA\nA");
                Assert.True(host.Game.Finished);
                host.Send("Down");
                Assert.Contains("> EXIT", Now);
            }
        }

        [Fact]
        public void SettingsChangedInOneRunShowInTheNext()
        {
            using (GameHost host = new GameHost())
            {
                host.Send(ToMenu + "\n" + Settings);
                Assert.Contains("> SOUND VOLUME: 80%", Now);
                Assert.Contains("SENSITIVITY: 3", Now);
                // Left lowers sound from 80% to 70%. Each Down/Right pair then steps the next line
                // once: music 50% to 60%, vibration on to off, sharing on to off, sensitivity 3 to
                // 4, and both inverts off to on. A saves and returns to the main menu.
                host.Send("Left\nDown\nRight\nDown\nRight\nDown\nRight\nDown\nRight\nDown\nRight\nDown\nRight\nA");
                Assert.IsType<MainMenuSection>(Section);

                host.End();
                // Resetting between the runs puts the live statics back at their defaults. So the
                // changed values seen after Restart must come from what the first run saved, not
                // from memory.
                ResetSettings();
                host.Restart();
                host.Send(ToMenu + "\n" + Settings);
                string screen = Now;
                foreach (string value in new[] { "SOUND VOLUME: 70%", "MUSIC VOLUME: 60%", "VIBRATION: Off", "SHARE HIGH SCORES: Off",
                    "SENSITIVITY: 4", "INVERT VERTICAL AXIS: On", "INVERT HORIZONTAL AXIS: On" })
                    Assert.Contains(value, screen);
                Assert.False(Quasar.Input.Gamepad.VibrationEnabled);
                // The shown sensitivity is the stored value times ten plus one: 0.2 shows 3, and
                // 0.3 shows 4.
                Assert.Equal(0.3f, Player.Sensitivity, 3);
            }
        }

        [Fact]
        public void BackLeavesTheShopFromInsideACategory()
        {
            using (GameHost host = new GameHost())
            {
                host.Send(ToMenu + "\n" + Shop + "\nwait 2\nA");
                Assert.Contains("Sidearm", Now);
                // Back leaves the whole shop for the main menu, even from inside a category, where
                // B would only step back one screen.
                host.Send("Back");
                Assert.IsType<MainMenuSection>(Section);
            }
        }

        [Fact]
        public void ShopStepsThroughLevelsEquipsOwnedItemsAndBlocksBuyingInTheTrial()
        {
            using (GameHost host = new GameHost())
            {
                // Right then A opens the second category. The Right that follows steps to the next
                // level, priced at 150 while the trial has 0 money.
                host.Send(ToMenu + "\n" + Shop + "\nRight\nA");
                Assert.Contains("Compact SMG", Now);
                Assert.Contains("Clip Size", Now);
                host.Send("Right");
                Assert.Contains("Price: 150", Now);
                Assert.Contains("Money: 0", Now);
                host.Send("A");
                Assert.Contains("Items cannot be bought in the trial version", Now);
                host.Send("B\nLeft\nA\nRight");
                Assert.Contains("Woodland Camo", Now);
                host.Send("A");
                Assert.Contains("Items cannot be bought in the trial version", Now);
                host.Send("B\nB\nB");
                Assert.Contains("\n  SMG\n", Now);
                host.Send("B");
                Assert.IsType<MainMenuSection>(Section);
            }
        }

        [Fact]
        public void FullVersionShopBuysOnlyWithEnoughMoney()
        {
            // This test runs the full version, so Customize is two Downs from the top because
            // Unlock is missing.
            using (GameHost host = new GameHost(null, true))
            {
                host.Send(ToMenu + "\nDown\nDown\nA\nRight\nA\nRight\nA");
                Assert.Contains("[Could Not Buy]", Now);
                Assert.Contains("You do not have enough money.", Now);
                UnlockData unlock = ((ArcadePersistentGameData)GameManager.PersistentData).UnlockData;
                // With 200 money the 150 item is bought, leaving 200 - 150 = 50. That weapon,
                // index 1 of the SMG category, is then both unlocked and equipped.
                unlock.IncMoney(200);
                host.Send("A\nA");
                Assert.Contains("Money: 50", Now);
                UnlockData.WeaponCategoryUnlockData smg = unlock.GetWeaponCategory(Logic.Stage.Weapon.WeaponTypes.SMG);
                Assert.True(smg.GetWeapon(1).IsUnlocked);
                Assert.Equal(1, smg.CurrentWeaponIndex);
            }
        }

        [Fact]
        public void ExtrasScreensOpenAndReturnAndCreditsAndOtherGamesUnlockTheirAwards()
        {
            using (GameHost host = new GameHost())
            {
                // A on the first Extras entry opens How to play. Two Downs from there open the
                // stats screen.
                host.Send(ToMenu + "\n" + Extras + "\nA");
                Assert.IsType<HowToPlaySection>(Section);
                host.Send("B\nDown\nDown\nA");
                Assert.IsType<StatsSection>(Section);
                Assert.Contains("Play Time", Now);
                host.Send("B\nUp\nUp\nA\nB\nUp\nA");
                Assert.IsType<OtherGamesSection>(Section);
                host.Send("B\nDown\nA");
                Assert.IsType<AwardsListSection>(Section);
                // Visiting the credits and the other-games screen unlocks these two awards.
                // Headshot is checked to stay locked, since no shot was fired.
                Assert.Contains("[x] Thanks for Playing", Now);
                Assert.Contains("[x] Good Taste", Now);
                Assert.Contains("[ ] Headshot", Now);
                host.Send("B");
                Assert.IsType<ExtrasSection>(Section);
            }
        }

        /// <summary>The default settings, live and in the config items (written to a spare folder).</summary>
        private static void ResetSettings()
        {
            // A new GUID-named folder per call means no run can read config left by another.
            StorageDevice.RootFolder = Path.Combine(Path.GetTempPath(), "fr2-tests-" + Guid.NewGuid().ToString("N"));
            Quasar.Audio.SoundVolume = 0.8f;
            Quasar.Audio.MusicVolume = 0.5f;
            Quasar.Input.Gamepad.VibrationEnabled = true;
            GameScoreManager.EnableP2P = true;
            Player.Sensitivity = 0.2f;
            Player.InvertVertical = Player.InvertHorizontal = false;
            // Saving writes the defaults into the config items. Deleting the folder afterwards
            // leaves nothing on disk, while RootFolder still names that deleted folder.
            GameConfig.SaveConfig();
            Directory.Delete(StorageDevice.RootFolder, true);
        }
    }
}
