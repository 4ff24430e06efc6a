/*
 * Shows the high score table for the game's score manager together with a back hint. Cancelling
 * from either the table control or the layout leaves for HighscoresSelectSection. Presence is
 * reset to the main menu on every pass of the loop.
 */
using FiringRange2.Scores;
using FiringRange2.Template;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template.Controls;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Input;
using Quasar.Language;

namespace FiringRange2.Sections
{
    class HighScoresSection : GUISection
    {
        /// <summary>
        /// High scores screen id.
        /// </summary>
        public const int StateID = ExtendedGameState.HighScores;

        ProHighscores<GameHighscore> highScores;

        public HighScoresSection() : base(Sections.HighScores, new Layout("", LanguageManager.Texts["HIGH_SCORES_CAPS"], ExtendedGameTemplate.Template))
        {
            highScores = new ProHighscores<GameHighscore>(GameScoreManager.Instance, Layout);
            // The table control raises its own cancel event, so it is wired separately from the
            // layout cancel below; both handlers end in GoBack.
            highScores.OnCancel += highScores_OnCancel;
            Layout.AddControl(highScores);

            ButtonInstructions ins = new ButtonInstructions(Layout);
            ins.AddInstructions(InputManager.MenuInputCodes.Back, LanguageExtender.Translate("BACK"));
            Layout.AddControl(ins);

            Layout.OnCancel += OnCancel;
        }

        void highScores_OnCancel(ProHighscores<GameHighscore> arg1, PlayerIndex arg2)
        {
            GoBack();
        }

        /// <summary>
        /// Returning true reports the cancel as handled once the next section has been set.
        /// </summary>
        bool OnCancel(Layout layout, PlayerIndex whoPressed)
        {
            GoBack();
            return true;
        }

        void GoBack()
        {
            // The switch goes through BaseGame's NextGameSection rather than a direct call to the
            // next screen.
            BaseGame.Instance.NextGameSection = new HighscoresSelectSection();
        }


        public override void MainLoop()
        {

            // Presence is set before the base loop on each pass.
            Player.SetPresence(GamerPresenceMode.AtMainMenu);
            base.MainLoop();
        }
    }
}
