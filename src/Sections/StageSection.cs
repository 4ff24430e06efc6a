/*
 * Runs a stage as a game section: it builds the pause menu and scenes, drives a post-processing
 * chain, pauses on Start, a lost gamepad, the guide or the trial limit, and picks the next section
 * when play ends. InitScenes must run before InitRenderProcesses, because the render setup reads
 * the scenes that InitScenes creates. Single player starts at once with a random seed, while
 * multiplayer starts with the seed from the multiplayer data. MainLoop, Resume and the stage
 * handlers share the trialCausedPause and guideCausedPause flags. Dispose undoes the save lock,
 * the music changes and the game-event subscriptions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using FiringRange2.Scenes;
using FiringRange2.Template;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Audio;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Global;
using Quasar.GameUtils.Config;
using Quasar.GameUtils.Game;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Player;
using Quasar.Language;
using Quasar.Input;
using Quasar.GameUtils.Sections;
using Quasar.GUI.Template;
using Quasar.Render;
using Quasar.Render.Sorters;
using Quasar.GameUtils.Storage;
using static Quasar.Global.Timer;
using Quasar.Meshes;
using Quasar.GameUtils.Network;
using Quasar;
using Quasar.Meshes.Text;
using Quasar.GameUtils.Scores;

namespace FiringRange2.Sections
{
    class StageSection : GameSection, IStageSection
    {
        /// <summary>
        /// stageScene feeds the antialias pass, stage2DScene is drawn over that pass's output in
        /// the depth-of-field pass, and HUDScene and layoutScene go straight into the main pass;
        /// InitScenes creates all four.
        /// </summary>
        private StageScene stageScene;
        private Stage2DScene stage2DScene;
        private HUDScene HUDScene;
        private Quasar.Scene layoutScene;

        private FiringRange2.Logic.Stage.Stage stage;
        private Layout pauseLayout;
        /// <summary>
        /// finalPP draws the blurred image with the stage camera and is the first source of the
        /// main pass.
        /// </summary>
        private FinalScene finalPP;
        private Group pauseGroup;

        /// <summary>
        /// sceneRenderPass is the shared FiringRange2Game.AntialiasPass; it is cleared before use
        /// and cleared again in Dispose.
        /// </summary>
        private RenderPass2D sceneRenderPass;
        private BlurRenderProcess blurRenderProcess;

        private FakeDOFRenderProcess fakeDOFRenderProcess;
        /// <summary>
        /// trialCausedPause marks a pause forced by the trial limit, during which MainLoop reopens
        /// the trial dialog. guideCausedPause marks a pause started because the guide opened, so
        /// MainLoop resumes by itself once the guide closes.
        /// </summary>
        private bool trialCausedPause = false;
        private bool guideCausedPause = false;

        public StageSection(FiringRange2.Logic.Stage.Stage stage)
            : base(ExtendedGameState.Playing)
        {
            // Saving stays off while the stage runs, and Dispose turns it back on.
            StorageManager.Instance.SaveEnabled = false;

            // This handler and the ArcadeGameData one below are removed again in Dispose; the
            // stage handlers below are never removed.
            GameManager.CurrentGame.OnStageFinished += new GameEventHandler(OnStageFinished);

            this.stage = stage;

            this.pauseLayout = new Layout("Pause", "PAUSE_TITLE".Translate(), ExtendedGameTemplate.Template);

            pauseGroup = new Group(pauseLayout);
            pauseGroup.SetId("MainMenuGroup");
            pauseGroup.OnCancel += OnResume;

            Button buttonResume = pauseLayout.AddButton(pauseGroup, "Resume", "RESUME_CAPS".Translate(), OnResume);
            // In multiplayer the pause menu offers only Resume and Exit.
            if (!stage.IsMultiplayer)
            {
                pauseLayout.AddButton(pauseGroup, "Retry", "RETRY_CAPS".Translate(), OnRetry);
            }
            pauseLayout.AddButton(pauseGroup, "Exit", "EXIT_CAPS".Translate(), OnExit);
            

            pauseLayout.AddControl(pauseGroup);
            // Resume is the focused button when the menu opens.
            pauseGroup.ActiveControl = buttonResume;

            ButtonInstructions buttonInstructions = new ButtonInstructions(pauseLayout);
            buttonInstructions.AddInstructions(InputManager.MenuInputCodes.MenuOK, "OK".Translate());
            buttonInstructions.AddInstructions(InputManager.MenuInputCodes.MenuBack, "BACK".Translate());
            pauseLayout.AddControl(buttonInstructions);

            // Cancel on the layout and cancel on the group both resume, through two different
            // OnResume overloads.
            this.pauseLayout.OnCancel += this.OnResume;


            stage.OnGameFinished += new Action<FiringRange2.Logic.Stage.Stage>(stage_OnGameFinished);
            stage.OnRoundPrepared += new Action<FiringRange2.Logic.Stage.Stage>(OnRoundPrepared);
            stage.OnTargetBroken += new FiringRange2.Logic.Stage.Stage.TargetBrokenHandler(stage_OnTargetBroken);

            ((FiringRange2.Logic.Mode.Arcade.ArcadeGameData)GameManager.CurrentGame).OnRoundEnded += new Action(OnRoundEnded);
        }

        /// <summary>
        /// For each broken target while CurrentRound is 3 or more and the game is a trial, the
        /// stage pauses and the trial dialog opens, unless the guide or another dialog is already
        /// showing. With CurrentRound 3, which MainLoop reports as round 4, the first target broken
        /// triggers this. The flag lets MainLoop show the dialog later if it was held back.
        /// </summary>
        void stage_OnTargetBroken(FiringRange2.Logic.Stage.Stage arg1, FiringRange2.Logic.Stage.Target arg2, Vector3 arg3, int score, bool arg4)
        {
            if (arg1.TargetManager.CurrentRound >= 3 && PlatformInterface.Instance.IsTrial)
            {
                trialCausedPause = true;

                if (!PlatformInterface.Instance.IsGuideVisible)
                {
                    if (!pauseLayout.IsDialogShown)
                    {
                        ShowTrialDialog();
                    }
                }

                Pause();
            }
        }

        /// <summary>
        /// Seeds the stage with RandSeed from the multiplayer data rather than a fresh random value
        /// before starting it. InitScenes calls this through the OnBeginStage event or directly.
        /// </summary>
        private void OnBeginStage()
        {
            FiringRange2.Logic.Mode.Arcade.ArcadePersistentGameData persistentData = GameManager.PersistentData as FiringRange2.Logic.Mode.Arcade.ArcadePersistentGameData;

            stage.SetRandomSeed(persistentData.Multiplayer.RandSeed);
            stage.StartGame();
        }

        /// <summary>
        /// This handler needs HUDScene, which exists only after InitScenes has run.
        /// </summary>
        private void OnRoundEnded()
        {
            this.HUDScene.RoundEnded();
        }

        void stage_OnGameFinished(FiringRange2.Logic.Stage.Stage obj)
        {
            XACTJukebox.Instance.Stop();
        }

        /// <summary>
        /// The dialog offers OK and Cancel, and OnTrialModeDialog handles the choice.
        /// </summary>
        private void ShowTrialDialog()
        {
            pauseLayout.ShowDialog(LanguageManager.Texts["TRIAL_ENDED_TITLE"], LanguageManager.Texts["TRIAL_ENDED"], DialogOptions.OK | DialogOptions.Cancel, 500, OnTrialModeDialog);
        }

        /// <summary>
        /// OK attempts a purchase and leaves the stage paused with the trial flag still set, so
        /// MainLoop reopens the dialog if the game is still a trial. Any other result leaves the
        /// stage through ForceExit.
        /// </summary>
        private void OnTrialModeDialog(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.OK)
            {
                PlatformInterface.Instance.TryBuy(whoPressed, pauseLayout);
            }
            else
            {
                ForceExit();
            }
        }

        /// <summary>
        /// The three OnResume overloads match the group-cancel, layout-cancel and button-click
        /// signatures, and all of them call Resume. The bool overloads return true.
        /// </summary>
        private bool OnResume(Group group, PlayerIndex whoPressed)
        {
            Resume();

            return true;
        }

        /// <summary>
        /// Wired only in single player, since the Retry button exists only there. It calls the
        /// stage directly rather than going through ArcadeGameData.
        /// </summary>
        private void OnRetry(Button button, PlayerIndex whoPressed)
        {
            stage.RetryRound();
        }

        /// <summary>
        /// While a trial pause is active and the guide is open, resuming is refused and the stage
        /// stays paused. Otherwise the trial flag is cleared and the player index that Start forced
        /// is dropped.
        /// </summary>
        private void Resume()
        {
            if (trialCausedPause && PlatformInterface.Instance.IsGuideVisible)
            {
                return;
            }

            trialCausedPause = false;

            InputManager.ClearForcedPlayerIndex();

            stage.Resume();
        }

        private bool OnResume(Layout layout, PlayerIndex whoPressed)
        {
            Resume();

            return true;
        }

        private void OnResume(Button buttonPressed, PlayerIndex whoPressed)
        {
            Resume();
        }

        public override void InitSection()
        {
            base.InitSection();
        }

        /// <summary>
        /// Must run before InitRenderProcesses. Stage2DScene shares the stage scene's Camera, and
        /// HUDScene follows its GameCamera.
        /// </summary>
        public void InitScenes()
        {
            this.stageScene = new StageScene(stage);
            AddScene(this.stageScene, true);

            this.stage2DScene = new Stage2DScene(stage, stageScene.Camera);
            AddScene(this.stage2DScene, false);

            this.HUDScene = new HUDScene(stage);
            this.HUDScene.StageCamera = stageScene.GameCamera;
            HUDScene.OnRoundDetailsConfirm += new Action(HUDScene_OnRoundDetailsConfirm);
            HUDScene.OnRoundResultsConfirm += new Action<HUDScene.EFinishAction>(HUDScene_OnRoundResultsConfirm);
            AddScene(HUDScene, false);

            this.layoutScene = new LayoutScene(pauseLayout);
            AddScene(this.layoutScene, false);

            FiringRange2.Logic.Mode.Arcade.ArcadePersistentGameData arcadePersistentGameData = GameManager.PersistentData as FiringRange2.Logic.Mode.Arcade.ArcadePersistentGameData;

            // In multiplayer the stage starts when the multiplayer data raises OnBeginStage, or at
            // once if its stage state is already Playing.
            if (arcadePersistentGameData != null && arcadePersistentGameData.IsMultiplayer)
            {
                arcadePersistentGameData.Multiplayer.OnBeginStage += new Action(OnBeginStage);

                if (arcadePersistentGameData.Multiplayer.StageState == FiringRange2.Logic.Mode.Arcade.Multiplayer.Multiplayer.MultiplayerStageState.Playing)
                {
                    OnBeginStage();
                }
            }

            // Single player starts with a fresh random seed. Multiplayer reports the stage as
            // loaded, even when OnBeginStage already ran above.
            if (!arcadePersistentGameData.IsMultiplayer)
            {
                stage.SetRandomSeed(GameMath.Random.Next());
                stage.StartGame();
            }
            else
            {
                arcadePersistentGameData.Multiplayer.SendStageLoaded();
            }
        }

        /// <summary>
        /// Starts the round once the player confirms the details that OnRoundPrepared showed.
        /// </summary>
        void HUDScene_OnRoundDetailsConfirm()
        {
            stage.StartRound();
        }

        /// <summary>
        /// In multiplayer the chosen action is ignored: the stage is finished, and
        /// Finish(NextLevel) resets the multiplayer data and returns to mode select. In single
        /// player, NextLevel and Retry go through ArcadeGameData, and any other action exits.
        /// </summary>
        private void HUDScene_OnRoundResultsConfirm(HUDScene.EFinishAction action)
        {
            if (stage.IsMultiplayer)
            {
                GameManager.CurrentGame.FinishStage();
                Finish(HUDScene.EFinishAction.NextLevel);
            }
            else
            {
                if (action == HUDScene.EFinishAction.NextLevel)
                {
                    ((FiringRange2.Logic.Mode.Arcade.ArcadeGameData)GameManager.CurrentGame).NextRound();
                }
                else if (action == HUDScene.EFinishAction.Retry)
                {
                    ((FiringRange2.Logic.Mode.Arcade.ArcadeGameData)GameManager.CurrentGame).RetryRound();
                }
                else
                {
                    ForceExit();
                }
            }
        }

        /// <summary>
        /// Public entry to the override below; it needs the scenes from InitScenes.
        /// </summary>
        public void InitRenderProcesses()
        {
            this.initRenderProcesses();
        }

        /// <summary>
        /// Left empty because the scenes are built in InitScenes instead.
        /// </summary>
        protected override void initScenes()
        {
        }

        /// <summary>
        /// Builds the chain in steps. stageScene renders into the antialias pass, and that target
        /// plus stage2DScene feed the fake depth-of-field pass. Its target feeds the blur pass, and
        /// the blur target feeds FinalScene, which the main pass draws.
        /// </summary>
        protected override void initRenderProcesses()
        {
            sceneRenderPass = FiringRange2Game.AntialiasPass;

            // The antialias pass is shared, so any earlier sources are cleared before stageScene
            // is added.
            sceneRenderPass.Clear();
            sceneRenderPass.MustClearColor = true;
            sceneRenderPass.BackgroundColor = Color.Gray;
            sceneRenderPass.MustClearDepth = true;
            sceneRenderPass.addSource(stageScene);
            AddExtraRenderProcess(new RenderProcess(sceneRenderPass));

            fakeDOFRenderProcess = new FakeDOFRenderProcess(sceneRenderPass.RenderTarget);
            fakeDOFRenderProcess.SetRenderTarget(RenderPass2D.CreateRenderTarget(), true);

            fakeDOFRenderProcess.BaseDistance = new Vector2(0.15f);
            fakeDOFRenderProcess.Aperture = new Vector2(0f, 5f);

            SceneRenderData data = new SceneRenderData(stage2DScene, SimpleSorter.Instance);
            // Depth is cleared before stage2DScene draws, so the 3D scene's depth values do not
            // hide its items.
            data.ClearDepth = true;
            fakeDOFRenderProcess.addSource(data);
            AddExtraRenderProcess(fakeDOFRenderProcess);

            blurRenderProcess = new BlurRenderProcess(fakeDOFRenderProcess.RenderTarget);
            blurRenderProcess.SetRenderTarget(RenderPass2D.CreateRenderTarget(), true);

            AddExtraRenderProcess(blurRenderProcess);

            finalPP = new FinalScene(stageScene.Camera, blurRenderProcess.RenderTarget, stage);
            AddScene(finalPP, false);

            // The HUD and pause layout are sources of this pass only, so the blur and
            // depth-of-field steps never touch them.
            mainRenderPass = new RenderPass2D(false);
            MainRenderPass.addSource(finalPP, SimpleSorter.Instance);
            MainRenderPass.addSource(this.HUDScene, SimpleSorter.Instance);
            MainRenderPass.addSource(this.layoutScene, SimpleSorter.Instance);
        }

        private void OnExit(Button buttonPressed, PlayerIndex whoPressed)
        {
            // Exit asks for confirmation, and only OK leaves the stage.
            pauseLayout.ShowDialog("EXIT".Translate(), "EXIT_STAGE_PROMPT".Translate(), DialogOptions.OK | DialogOptions.Cancel, OnExitConfirm);
        }

        private void OnExitConfirm(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.OK)
            {
                ForceExit();
            }
        }

        /// <summary>
        /// Drops any forced player index, finishes the stage on the current game, then chooses the
        /// next section as for an exit.
        /// </summary>
        private void ForceExit()
        {
            InputManager.ClearForcedPlayerIndex();

            GameManager.CurrentGame.FinishStage();

            this.Finish(HUDScene.EFinishAction.Exit);
        }

        /// <summary>
        /// Music stops only when the event carries game data.
        /// </summary>
        private void OnStageFinished(GameData data)
        {
            if (data != null)
            {
                XACTJukebox.Instance.Stop();
            }
        }

        /// <summary>
        /// The details shown here are confirmed through HUDScene_OnRoundDetailsConfirm, which
        /// starts the round.
        /// </summary>
        private void OnRoundPrepared(FiringRange2.Logic.Stage.Stage stage)
        {
            HUDScene.ShowRoundDetails();
        }

        /// <summary>
        /// In multiplayer, Exit and NextLevel behave alike: they reset the multiplayer data if it
        /// is active and go to mode select. In single player, Exit sets section id 0, while
        /// NextLevel sets 11, the value of ExtendedGameState.Loading.
        /// </summary>
        private void Finish(HUDScene.EFinishAction action)
        {
            switch (action)
            {
                case HUDScene.EFinishAction.Exit:
                    {
                        if (this.stage.IsMultiplayer)
                        {
                            FiringRange2.Logic.Mode.Arcade.ArcadePersistentGameData arcadePersistentGameData = GameManager.PersistentData as FiringRange2.Logic.Mode.Arcade.ArcadePersistentGameData;

                            if (arcadePersistentGameData.Multiplayer.Active)
                            {
                                arcadePersistentGameData.Multiplayer.Reset();
                            }

                            BaseGame.Instance.NextGameSection = new MultiplayerModeSelectSection();
                        }
                        else
                        {
                            ((BaseGame)Engine.Game).NextGameSectionId = 0;
                        }
                    }
                        break;
                // Retry sets 11 whether or not the stage is multiplayer.
                case HUDScene.EFinishAction.Retry:
                    ((BaseGame)Engine.Game).NextGameSectionId = 11;
                    break;
                case HUDScene.EFinishAction.NextLevel:
                    {
                        if (this.stage.IsMultiplayer)
                        {
                            FiringRange2.Logic.Mode.Arcade.ArcadePersistentGameData arcadePersistentGameData = GameManager.PersistentData as FiringRange2.Logic.Mode.Arcade.ArcadePersistentGameData;

                            if (arcadePersistentGameData.Multiplayer.Active)
                            {
                                arcadePersistentGameData.Multiplayer.Reset();
                            }

                            BaseGame.Instance.NextGameSection = new MultiplayerModeSelectSection();
                        }
                        else
                        {
                            ((BaseGame)Engine.Game).NextGameSectionId = 11;
                        }
                    }
                    break;
            }
        }

        public override void MainLoop()
        {
            // Presence alternates between the round score and the round number. With an integer
            // total time, 7000 gives 7000 / 5000 = 1 and 1 % 2 = 1, so the round is shown; 12000
            // gives 2 % 2 = 0, so the score is shown.
            if (DefaultTimer.TotalTime / 5000 % 2 == 0)
            {
                Player.SetPresence(GamerPresenceMode.CompletedBonusGamePoints, stage.TargetManager.RoundScore);
            }
            else
            {
                // CurrentRound + 1 is reported, so round index 0 shows as 1.
                Player.SetPresence(GamerPresenceMode.AnsweredQuestions, stage.TargetManager.CurrentRound + 1);
            }
            // The HUD stops updating while the stage is paused.
            this.HUDScene.Enabled = !stage.IsPaused;

            // The blur target is 0 while playable and 2 otherwise, and the depth-of-field target
            // is 1 only while playable and zoomed. Each target goes to GameMath.Damping with its
            // current value and a factor of 0.95 or 0.8.
            blurRenderProcess.Blur = GameMath.Damping(blurRenderProcess.Blur, stage.IsInPlayableState ? 0f : 2f, 0.95f);

            this.fakeDOFRenderProcess.BlurAmount = GameMath.Damping(this.fakeDOFRenderProcess.BlurAmount, stage.IsInPlayableState && stage.Player.IsZoomed ? 1f : 0f, 0.8f);

            if (stage.IsPaused)
            {
                // Music plays at half volume while paused and at full volume otherwise.
                XACTJukebox.Instance.Volume = 0.5f;

                // A pause caused by the guide resumes by itself once the guide closes, and the
                // pause menu is not updated on that frame.
                if (guideCausedPause && !PlatformInterface.Instance.IsGuideVisible)
                {
                    guideCausedPause = false;
                    Resume();
                }
                else
                {
                    pauseLayout.Update();
                }

                // The trial dialog is reopened whenever it has closed while the game is still a
                // trial.
                if (trialCausedPause)
                {
                    if (PlatformInterface.Instance.IsTrial)
                    {
                        if (!pauseLayout.IsDialogShown)
                        {
                            ShowTrialDialog();
                        }
                    }
                }
            }
            else
            {
                XACTJukebox.Instance.Volume = 1;
                FiringRange2.Logic.Stage.Player player = stage.Player;
                // A disconnected gamepad pauses the stage and clears guideCausedPause, so the
                // stage waits for a manual resume.
                if (!Gamepad.Instance(player.Owner).Connected)
                {
                    guideCausedPause = false;
                    Pause();
                }

                // Start pauses the stage and forces the menu player index to the stage player's
                // index until Resume or ForceExit clears it.
                if (InputManager.MenuStart(player.Owner))
                {
                    guideCausedPause = false;
                    InputManager.SetForcedPlayerIndex(player.Owner);
                    Pause();
                }

                // This check runs last, so if the guide shows in the same frame as a disconnect or
                // Start, guideCausedPause ends true and the stage resumes itself once the guide
                // closes.
                if (PlatformInterface.Instance.IsGuideVisible)
                {
                    guideCausedPause = true;
                    Pause();
                }
            }

            // The pause layout draws only while the stage is paused.
            this.layoutScene.Enabled = stage.IsPaused;
        }

        /// <summary>
        /// Multiplayer stages call SimulatePause instead of Pause.
        /// </summary>
        private void Pause()
        {
            FiringRange2.Logic.Mode.Arcade.ArcadePersistentGameData arcadePersistentGameData = GameManager.PersistentData as FiringRange2.Logic.Mode.Arcade.ArcadePersistentGameData;
            if (arcadePersistentGameData != null && arcadePersistentGameData.IsMultiplayer)
            {
                stage.SimulatePause();
            }
            else
            {
                stage.Pause();
            }
        }

        /// <summary>
        /// Undoes the constructor's setup: saving is turned back on, the music is restored to full
        /// volume and stopped, and the game handlers are removed. Removal works with new delegates
        /// because C# matches delegates by target and method.
        /// </summary>
        public override void Dispose()
        {
            StorageManager.Instance.SaveEnabled = true;

            XACTJukebox.Instance.Volume = 1;
            XACTJukebox.Instance.Stop();

            if (GameManager.CurrentGame != null)
            {
                GameManager.CurrentGame.OnStageFinished -= new GameEventHandler(OnStageFinished);
                ((FiringRange2.Logic.Mode.Arcade.ArcadeGameData)GameManager.CurrentGame).OnRoundEnded -= new Action(OnRoundEnded);
            }

            if (this.stageScene != null)
                this.stageScene.Dispose();
            stageScene = null;

            if (this.HUDScene != null)
                this.HUDScene.Dispose();
            // Clears the shared antialias pass, which still lists stageScene as a source.
            FiringRange2.FiringRange2Game.AntialiasPass.Clear();
            HUDScene = null;
            stage = null;

            base.Dispose();

            // The second collection after WaitForPendingFinalizers reclaims objects whose
            // finalizers ran after the first.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
    }
}
