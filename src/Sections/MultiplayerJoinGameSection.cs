/*
 * Joins an invited multiplayer session, then moves on to the lobby or, on failure, back to mode
 * selection. The constructor shows a JoinGameStatus control and posts Search to the task manager
 * with SearchFinished as its completion. Search stores the join result in the success and error
 * fields, and SearchFinished reads them afterward. A failure shows a translated error dialog, and
 * confirming it resets the multiplayer data before the mode select section is chosen.
 */
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Network;
using Quasar.GUI;
using FiringRange2.Scenes;
using FiringRange2.Template;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Audio;
using Quasar.Elements.Cameras;
using FiringRange2.Template.Controls;
using Quasar.Language;
using Quasar.Meshes.Text;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.GameUtils.Tasks;
using FiringRange2.Logic.Mode.Arcade;
using Quasar.GameUtils.Logic.Mode;

namespace FiringRange2.Sections
{
    class MultiplayerJoinGameSection : Quasar.GameUtils.Sections.GUISection
    {
        private JoinGameStatus joinGameStatus;

        /// <summary>
        /// These fields are written by Search and read by SearchFinished; error is consulted only
        /// when success is false.
        /// </summary>
        private bool success;
        private SessionJoinError error;
        public MultiplayerJoinGameSection()
            : base(ExtendedGameState.MultiplayerJoinInvited, new Layout("Garage", LanguageManager.Texts["MULTIPLAYER_TITLE"], ExtendedGameTemplate.Template))
        {
            joinGameStatus = new JoinGameStatus(Layout);
            Layout.AddControl(joinGameStatus);

            // The join starts as soon as the section is constructed; the null parameter is ignored
            // by both callbacks.
            TaskManager.Post(Search, null, SearchFinished);
        }

        private void Search(object parameters)
        {
            // The section assumes the persistent data is ArcadePersistentGameData, because the
            // result of the as cast is dereferenced with no check.
            ArcadePersistentGameData persistentData = GameManager.PersistentData as ArcadePersistentGameData;

            success = persistentData.Multiplayer.JoinInvited(out error);
        }

        private void SearchFinished(object parameters)
        {
            if (success)
            {
                // Assigning NextGameSection is how control moves to the lobby.
                BaseGame.Instance.NextGameSection = new MultiplayerLobbySection();
            }
            else
            {
                string message = string.Empty;
                switch (error)
                {
                    // Because default shares this case, any error value besides NotJoinable and
                    // Full shows the session not found message.
                    case SessionJoinError.NotFound:
                    default:
                        message = "ERROR_SESSION_NOT_FOUND".Translate();
                        break;
                    case SessionJoinError.NotJoinable:
                        message = "ERROR_SESSION_NOT_JOINABLE".Translate();
                        break;
                    case SessionJoinError.Full:
                        message = "ERROR_SESSION_FULL".Translate();
                        break;
                }

                // Only OK is offered, so OnErrorConfirm runs for every way the dialog closes.
                Layout.ShowDialog("ERROR".Translate(), message, Quasar.GUI.DialogOptions.OK, OnErrorConfirm);
            }
        }

        /// <summary>
        /// Resets the multiplayer data before returning to mode selection, so the failed join
        /// leaves no session state behind.
        /// </summary>
        private void OnErrorConfirm(DialogResult result, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            ArcadePersistentGameData persistentData = GameManager.PersistentData as ArcadePersistentGameData;

            persistentData.Multiplayer.Reset();

            BaseGame.Instance.NextGameSection = new MultiplayerModeSelectSection();
        }

        public override void MainLoop()
        {
            // Presence is set again on every MainLoop call, before the base loop runs.
            Player.SetPresence(GamerPresenceMode.FoundMatchingTournament);

            base.MainLoop();
        }
    }
}
