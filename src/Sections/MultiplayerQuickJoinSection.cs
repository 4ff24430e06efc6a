/*
 * Shows a quick-join status control while a task posted through TaskManager tries to join a
 * multiplayer game. Search stores the outcome in success, and SearchFinished, given to Post as the
 * completion callback, reads it. On success, SearchFinished moves to the lobby section. On
 * failure, it shows an error dialog; confirming the dialog resets the multiplayer state and
 * returns to mode selection.
 */
namespace FiringRange2.Sections
{
    using Microsoft.Xna.Framework;
    using Quasar.GameUtils.Game;
    using Quasar.GameUtils.Logic.Mode;
    using Quasar.GameUtils.Sections;
    using Quasar.GameUtils.Tasks;
    using Quasar.GUI;
    using Quasar.Global;
    using FiringRange2.Template;
    using Quasar.Language;
    using FiringRange2.Logic.Mode.Arcade;
    using Quasar.GameUtils.Player;
    using FiringRange2.Logic.Stage;
    using Quasar.Elements;
    using FiringRange2.Template.Controls;

    /// <summary>
    /// Multiplayer quick join section.
    /// </summary>
    class MultiplayerQuickJoinSection : GUISection
    {
        QuickJoinStatus quickJoinStatus = null;
        /// <summary>
        /// Written by Search and read by SearchFinished, so it is meaningful only once Search has
        /// returned.
        /// </summary>
        bool success = false;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public MultiplayerQuickJoinSection()
            : base((int)ArcadeGameTemplate.MenuSections.MultiplayerQuickJoin, new Layout("Garage", LanguageManager.Texts["MULTIPLAYER_TITLE"], ExtendedGameTemplate.Template))
        {
            this.quickJoinStatus = new QuickJoinStatus(this.Layout);
            this.Layout.AddControl(this.quickJoinStatus);
            // Posted from the constructor, so the join attempt starts as soon as the section is
            // built.
            TaskManager.Post(this.Search, null, this.SearchFinished);
        }

        #region Controller functions
        private void Search(object parameters)
        {
            // Assumes the persistent data is the arcade type; the cast result is used without a
            // null check.
            ArcadePersistentGameData apg = GameManager.PersistentData as ArcadePersistentGameData;

            this.success = apg.Multiplayer.QuickJoin();
        }

        private void SearchFinished(object parameters)
        {
            if (this.success)
            {
                BaseGame.Instance.NextGameSection = new MultiplayerLobbySection();
            }
            else
            {
                this.Layout.ShowDialog(LanguageExtender.Translate("ERROR"), LanguageExtender.Translate("ERROR_QUICK_JOIN"),
                    Quasar.GUI.DialogOptions.Ok, this.OnErrorConfirm);
            }
        }

        private void OnErrorConfirm(DialogResult result, PlayerIndex whoPressed)
        {
            ArcadePersistentGameData apg = GameManager.PersistentData as ArcadePersistentGameData;

            // Reset runs before leaving, so the mode selection section does not start with the
            // failed quick-join's multiplayer state.
            apg.Multiplayer.Reset();

            BaseGame.Instance.NextGameSection = new MultiplayerModeSelectSection();
        }
        #endregion

        /// <summary>
        /// Vital function through which every fruition is performed
        /// </summary>
        public override void MainLoop()
        {
            // Presence is set on every loop pass while this section is active.
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.AtMenu);

            base.MainLoop();
        }
    }
}
