/*
 * Configures the game on top of BaseGame: it loads config, registers a template and asset
 * directories, maps section ids to section objects and decides which sections get the shared
 * background. Each frame MainLoop updates persistent game data, then runs the base loop, then
 * updates awards and stats only while a stage is running, then updates scores in every section. An
 * accepted multiplayer invite goes from OnInviteAccepted, through a storage-device prompt or a
 * timed retry when needed, into JoinInvite, which resets the game manager and starts an online
 * arcade session. Dispose saves awards, stats and scores and clears the game manager before the
 * base teardown.
 */
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Stats;
using Quasar.Global;
using FiringRange2.Scores;
using System;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.XBLIG.Scores;
using Microsoft.Xna.Framework;
using Quasar.GUI;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Network;
using Quasar.Input;
using FiringRange2.Logic.Mode.Arcade.Multiplayer;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.Render.Passes;
using Quasar.Render;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Sections;
using FiringRange2.Config;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace FiringRange2
{
    /// <summary>
    /// Extends the BaseGame class.
    /// </summary>
    class FiringRange2Game : BaseGame
    {
        /// <summary>
        /// The name of the save container.
        /// </summary>
        public const string ContainerName = "FiringRange2Save";
        /// <summary>
        /// The name of the game.
        /// </summary>
        public const string GameName = "Firing Range 2";


        /// <summary>
        /// Constructor.
        /// </summary>
        public FiringRange2Game() : base(ContainerName, true) { }

        public override void LoadConfig()
        {
            GameConfig.LoadConfig();
        }

        public override void InitGame()
        {
            base.InitGame();

            Multiplayer.SetupInvites();
            // Accepted invites are routed to OnInviteAccepted, which can start a new game at any
            // point after this subscription.
            Multiplayer.OnInviteAccepted += new Action<ISignedInGamer>(OnInviteAccepted);

            SplashScreenSection.Shader = "SplashScreen2";

            // The award manager is initialized before AwardsSection is added as an extra section
            // and before MainLoop first calls AwardManager.Update.
            PlatformInterface.Instance.InitAwardManager();

            AddExtraSection(AwardsSection.Instance);

            // Stats and scores get one update at startup. After that, MainLoop updates scores in
            // every frame but updates stats only during a stage.
            StatsManager.Instance.Update();
            GameScoreManager.Instance.Update();

            // The debug score section is added only when its ReadyToUse flag is set.
            if (XBLIGDebugScoreSection<GameHighscore>.ReadyToUse)
                AddExtraSection(new XBLIGDebugScoreSection<GameHighscore>(GameScoreManager.Instance));
        }

        public override void MainLoop()
        {
            // PersistentData can be null when no game is set up, so its update is guarded. It runs
            // before the base loop.
            if (GameManager.PersistentData != null)
                GameManager.PersistentData.Update();

            base.MainLoop();

            // Awards and stats advance only while the current section is the stage section, so
            // menu time is not counted toward them.
            if (CurrentGameSection is FiringRange2.Sections.StageSection)
            {
                AwardManager.Instance.Update();
                StatsManager.Instance.Update();
            }

            GameScoreManager.Instance.Update();
        }

        protected override void LoadTemplate()
        {
            TemplateManager.Templates.AddTemplate(Template.ExtendedGameTemplate.Template, new Template.ExtendedGameTemplate());
        }


        /// <summary>
        /// Loads a new section.
        /// </summary>
        /// <param name="section">Section to load.</param>
        /// <param name="initSection">Should it automatically initialize a section?</param>
        protected override void LoadSection(GameSection section, bool initSection)
        {
            // The shared background section is detached before every load and re-attached by the
            // switch below, depending on which section was loaded.
            if (BGSection.HasInstance)
                RemoveExtraSection(BGSection.Instance);
            base.LoadSection(section, initSection);

            // The results section, the dynamic high scores section and the section with id 6 are
            // left without the background. Every other section id gets it back.
            switch (section.Id)
            {
                case MultiplayerShowResultsSection.StateID:
                    /* Do nothing! */
                    break;
                case DynamicHighScoresSection.StateID:
                    /* Do nothing! */
                    break;
                case 6:
                    /* Do nothing! */
                    break;
                default:
                    ((BaseGame)Engine.Game).AddExtraSection(BGSection.Instance);
                    break;
            }
        }

        protected override bool IsSignInSafe(PlayerIndex playerIndex, int state)
        {
            GameSetup setup = GameManager.CurrentSetup;
            // Sign-in is allowed only when a setup exists and the given pad is not already one of
            // its players. With no current setup the answer is false.
            return setup != null && !setup.PlayerIndices.Contains(playerIndex);
        }

        protected override bool IsMenuState(int state)
        {
            // Only these three states count as non-menu. Any other id, including ids that
            // GetSection leaves to the base class, is treated as a menu state.
            switch (state)
            {
                case MultiplayerShowResultsSection.StateID:
                case DynamicHighScoresSection.StateID:
                case LoadingSection.StateID:                    
                    return false;
            }

            return true;
        }

        public override GameSection GetSection(int sectionId)
        {
            // Each call builds a fresh section instance. Ids not listed here fall through to
            // BaseGame.GetSection.
            switch (sectionId)
            {
                case FiringRangeSplashSection.StateID:
                    return new FiringRangeSplashSection();
                case MainMenuSection.StateID:
                    return new MainMenuSection();
                case LoadingSection.StateID:
                    return new LoadingSection();
                case SettingsSection.StateID:
                    return new SettingsSection();
                case ExtrasSection.StateID:
                    return new ExtrasSection();
                case HighScoresSection.StateID:
                    return new HighScoresSection();
                default:
                    return base.GetSection(sectionId);
            }
        }

        public override void GoToMainScreen()
        {
            // The main screen is reached through the splash section rather than directly through
            // MainMenuSection. Only the next section id is set here.
            NextGameSectionId = FiringRangeSplashSection.StateID;
        }


        /// <summary>
        /// Preloads algorithms and tools that need to load data.
        /// </summary>
        protected override void PreloadThings()
        {
            /* Preload shaders. */
            preloadAssetDir("Shaders/", false, true);

            /* Preload HUD textures. */
            preloadAssetDir("Textures/GUI/", false, true);

            /* Preload models. */
            preloadAssetDir("Models/", false, true);
            // Subdirectories are listed separately from their parents, e.g. Textures/ and
            // Textures/HUD/. Skins and shop icons are the only directories that pass true as the
            // first flag.
            preloadAssetDir("Textures/", false, true);
            preloadAssetDir("Textures/HowToPlay/", false, true);
            preloadAssetDir("Textures/HUD/", false, true);
            preloadAssetDir("Models/Guns/", false, true);
            preloadAssetDir("Models/Arms/", false, true);
            preloadAssetDir("Models/Target/", false, true);
            preloadAssetDir("Models/FiringRangeScene", false, true);
            preloadAssetDir("Textures/Particles/", false, true);
            preloadAssetDir("Textures/Skins/", true, true);
            preloadAssetDir("Textures/ShopIcons/", true, true);

            /* Preload sounds and music. */
            preloadAssetDir("Sounds/", false, false);
            // Every sound directory passes false as the second flag, unlike every texture and
            // model directory above.
            preloadAssetDir("Sounds/Voices/", false, false);
            preloadAssetDir("Sounds/Guns/", false, false);

            preloadAssetDir("Textures/Credits/", false, true);
            preloadAssetDir("Textures/OtherGames/", false, true);

            preloadAssetDir("Textures/Awards/", false, true);

            /* Recaller. */
            base.PreloadThings();
        }

        // Used for joining during a game
        private void OnInviteAccepted(ISignedInGamer obj)
        {
            // A missing or disconnected storage device for the invited pad has to be resolved
            // before joining. With a connected device, the join happens at once.
            if (PlayerStorageDevice(obj.PlayerIndex) == null || !PlayerStorageDevice(obj.PlayerIndex).IsConnected)
            {
                // No storage device is selected since game start. Choose one.
                if (!BaseGame.Instance.AskForStorageDevice(obj.PlayerIndex, OnInviteStorageSelected))
                {
                    // When AskForStorageDevice returns true, the join continues later in
                    // OnInviteStorageSelected. When it returns false, the whole handler is retried
                    // after a delay of 150 through DelayedActionManager, and this repeats until a
                    // prompt opens or a connected device is found.
                    DelayedActionManager.AddAction(150, () => { OnInviteAccepted(obj); });
                    return;
                }
            }
            else
            {
                JoinInvite(obj.PlayerIndex);
            }
        }

        private void OnInviteStorageSelected(StorageDevice sd, PlayerIndex playerIndex)
        {
            // Callback from the storage prompt opened in OnInviteAccepted. It proceeds to the join
            // for the pad it was given.
            JoinInvite(playerIndex);
        }

        private void JoinInvite(PlayerIndex playerIndex)
        {
            // Score handling is disabled and the previous game state is cleared before a new
            // single-pad arcade setup is started for the invited player.
            GameScoreManager.Instance.Enabled = false;
            GameManager.Clear();
            ArcadeGameSetup setup = new ArcadeGameSetup(playerIndex);
            GameManager.SetSetup(setup);
            GameManager.StartGame();
            // Assumes StartGame left an ArcadePersistentGameData in PersistentData, because the
            // result of the as-cast is used directly on the next line.
            ArcadePersistentGameData data = GameManager.PersistentData as ArcadePersistentGameData;
            data.InitMultiplayer(SessionType.Online);
            // When the online session ends, it is handled by the multiplayer type-select section's
            // static handler.
            data.Multiplayer.OnSessionEnd += new Action<SessionEndReason>(MultiplayerTypeSelectSection.Multiplayer_OnSessionEnd);

            // Input is bound to the invited pad before the game switches to the join section.
            InputManager.SetIndex(playerIndex);
            Engine.Game.NextGameSection = new MultiplayerJoinGameSection();
        }

        static RenderPass2D aaPass;
        public static RenderPass2D AntialiasPass
        {
            get
            {
                // Created lazily on first access, using the back-buffer size at that moment and 4,
                // then shared by every later caller. A later change of back-buffer size does not
                // rebuild it.
                if (aaPass == null)
                    aaPass = new AntialiasRenderPass(Engine.BackBufferSize, 4);
                return aaPass;
            }
        }

        #region Disposal
        public override void Dispose()
        {
            // Awards and stats are saved, the game manager is cleared, and scores are saved, all
            // before the base disposal runs.
            AwardManager.Instance.Save();
            StatsManager.Instance.Save();
            GameManager.Clear();
            GameScoreManager.Instance.Save();

            base.Dispose();
        }
        #endregion
    }
}
