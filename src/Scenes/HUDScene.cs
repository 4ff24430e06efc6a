/*
 * Builds the in-game HUD for one stage and chains the end-of-round screens into a single outcome
 * event. The constructor adds the round details, round ended, HUD and heat items. It then adds
 * either the multiplayer results and rank-change items or the single-player results, plus the HUD
 * items for that mode. RoundEnded shows the round-ended item, and its finish shows the results for
 * the mode. Single-player confirmation maps the chosen action to EFinishAction. Multiplayer
 * confirmation first shows the rank change and then reports NextLevel. Both paths end by raising
 * OnRoundResultsConfirm.
 */
using System;
using Quasar.Scenes;
using FiringRange2.Logic.Stage;
using FiringRange2.Items.Game.HUD;
using FiringRange2.Logic.Mode.Arcade;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes;
using Quasar.GameUtils.Logic.Mode;
using Quasar;
using Quasar.Input;
using Quasar.Elements.Cameras;

namespace FiringRange2.Scenes
{
    class HUDScene : Scene2D
    {
        public const uint GameEndLingerTime = 4000;

        public enum EFinishAction { Retry, NextLevel, Exit }
        public delegate void FinishConfirmation(EFinishAction action);

        public event FinishConfirmation OnFinishConfirm;
        protected void InvokeFinishConfirm(EFinishAction action)
        {
            // Raises nothing when no handler is attached.
            if (OnFinishConfirm != null) OnFinishConfirm(action);
        }

        protected Stage stage;

        protected RoundDetailsItem roundDetails;
        protected RoundResultsItem roundResults;
        protected MultiplayerRoundResultsItem multiplayerRoundResults;
        protected RoundEndedItem roundEnded;
        protected MultiplayerRankChangeItem multiplayerRankChange;

        public HUDScene(Stage stage)
        {
            this.stage = stage;

            roundDetails = new RoundDetailsItem(stage);
            roundDetails.OnConfirm += RoundDetails_OnRoundDetailsConfirm;
            Add(roundDetails);

            roundEnded = new RoundEndedItem(stage);
            roundEnded.OnFinish += roundEnded_OnFinish;
            Add(roundEnded);

            HUDItem hudItem = new HUDItem(stage);
            Add(hudItem);

            HeatHUDItem heat = new HeatHUDItem(stage);
            Add(heat);

            // Only the items for the current mode are created. The other mode's fields stay null,
            // so every handler below branches on IsMultiplayer in the same way.
            if (stage.IsMultiplayer)
            {
                multiplayerRoundResults = new MultiplayerRoundResultsItem(stage);
                multiplayerRoundResults.OnConfirm += MultiplayerRoundResults_OnRoundResultsConfirm;
                Add(multiplayerRoundResults);

                multiplayerRankChange = new MultiplayerRankChangeItem(stage);
                multiplayerRankChange.OnConfirm += MultiplayerRankChange_OnConfirm;
                Add(multiplayerRankChange);
            }
            else
            {
                roundResults = new RoundResultsItem(stage);
                roundResults.OnConfirm += RoundResults_OnRoundResultsConfirm;
                Add(roundResults);
            }

            if (stage.IsMultiplayer)
            {
                MultiPlayerHUDItem multiPlayer = new MultiPlayerHUDItem(stage);
                Add(multiPlayer);
            }
            else
            {
                SinglePlayerHUDItem soloItem = new SinglePlayerHUDItem(stage);
                Add(soloItem);

                ScoreHUDItem scoreItem = new ScoreHUDItem(stage);
                Add(scoreItem);
            }
        }

        /// <summary>
        /// Picks the results item created for this mode in the constructor.
        /// </summary>
        private void roundEnded_OnFinish()
        {
            if (stage.IsMultiplayer)
            {
                multiplayerRoundResults.Show();

            }
            else
            {
                roundResults.Show();
            }
        }

        private void OnConfirm( EFinishAction action)
        {
            InvokeFinishConfirm( action);
        }

        public void ShowRoundDetails()
        {
            roundDetails.Show();
        }

        /// <summary>
        /// Forwards confirmation of the round details screen to OnRoundDetailsConfirm listeners, if
        /// any.
        /// </summary>
        private void RoundDetails_OnRoundDetailsConfirm()
        {
            if(OnRoundDetailsConfirm != null)
            {
                OnRoundDetailsConfirm();
            }
        }

        public void RoundEnded()
        {
            roundEnded.Show();
        }

        /// <summary>
        /// Multiplayer results lead to the rank-change screen rather than straight to the outcome.
        /// </summary>
        private void MultiplayerRoundResults_OnRoundResultsConfirm()
        {
            multiplayerRankChange.Show();
        }

        private void MultiplayerRankChange_OnConfirm()
        {
            // Multiplayer offers no retry or exit here. The outcome is always NextLevel.
            EFinishAction action = EFinishAction.NextLevel;

            if (OnRoundResultsConfirm != null)
            {
                OnRoundResultsConfirm(action);
            }
        }

        private void RoundResults_OnRoundResultsConfirm(RoundResultsItem.ResultAction action)
        {
            EFinishAction fAction;

            switch (action)
            {
                case RoundResultsItem.ResultAction.Exit:
                    fAction = EFinishAction.Exit;
                    break;

                // Default shares the Continue branch, so any ResultAction other than Exit or Retry
                // becomes NextLevel.
                default:
                case RoundResultsItem.ResultAction.Continue:
                    fAction = EFinishAction.NextLevel;
                    break;

                case RoundResultsItem.ResultAction.Retry:
                    fAction = EFinishAction.Retry;
                    break;
            }

            if (OnRoundResultsConfirm != null)
            {
                OnRoundResultsConfirm(fAction);
            }
        }

        public event Action OnRoundDetailsConfirm;
        public event Action<EFinishAction> OnRoundResultsConfirm;

        public Quasar.Elements.Camera StageCamera
        {
            // The value is ignored and the scene keeps no camera.
            set
            {
            }
        }
    }
}
