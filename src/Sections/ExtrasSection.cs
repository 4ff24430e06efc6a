/*
 * Extras menu section with id 13. Its buttons open the How To Play, Awards, Stats, Credits and
 * Other Games sections by assigning BaseGame.Instance.NextGameSection, passing this section's Id
 * to each. Cancel, at the group or the layout level, goes through Back, which selects section id
 * 0. Credits and Other Games unlock an award for the pressing player before switching. MainLoop
 * sets the player's presence every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.OtherGames;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.Language;
using FiringRange2.Template;
using FiringRange2.Template.Controls;

namespace FiringRange2.Sections
{
    class ExtrasSection : GUISection
    {
        /// <summary>
        /// Extras screen id.
        /// </summary>
        public const int StateID = ExtendedGameState.Extras;

        /// <summary>
        /// The section id 13 is passed to the base class along with a layout titled from the
        /// EXTRAS_TITLE text.
        /// </summary>
        public ExtrasSection()
            : base(13, new Quasar.GUI.Layout("", LanguageManager.Texts["EXTRAS_TITLE"], ExtendedGameTemplate.Template))
        {
            Group buttonsGroup = new Group(Layout);
            buttonsGroup.SetId("MainMenuGroup");

            // Each button gets an id, a translated label and a click handler. The order of these
            // calls is the order the buttons are added to the group.
            Layout.AddButton(buttonsGroup, "HowToPlay", LanguageExtender.Translate("HOW_TO_PLAY_CAPS"), HowToPlayButtonClick);
            Layout.AddButton(buttonsGroup, "Awards", LanguageExtender.Translate("AWARDS_CAPS"), AwardsButtonClick);
            Layout.AddButton(buttonsGroup, "Stats", LanguageExtender.Translate("STATS_CAPS"), StatsButtonClick);
            Layout.AddButton(buttonsGroup, "Credits", LanguageExtender.Translate("CREDITS_CAPS"), CreditsButtonClick);
            Layout.AddButton(buttonsGroup, "OtherGames", LanguageExtender.Translate("OTHER_GAMES_CAPS"), OtherGamesButtonClick);

            // Cancel is handled on both the group and the layout, and both lead to Back.
            buttonsGroup.OnCancel += GroupCancel;

            Layout.AddControl(buttonsGroup);

            // Only hints the Confirm and Cancel inputs with their translated labels.
            ButtonInstructions instructions = new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.Confirm, LanguageExtender.Translate("OK"));
            instructions.AddInstructions(InputManager.MenuInputCodes.Cancel, LanguageExtender.Translate("BACK"));
            Layout.AddControl(instructions);

            Layout.OnCancel += LayoutCancel;

            // GlobalStats is added after the instructions and takes the same layout.
            Layout.AddControl(new GlobalStats(Layout));
        }

        private void HowToPlayButtonClick(Button button, PlayerIndex whoPressed)
        {
            // The new section takes this section's Id and the shared template.
            BaseGame.Instance.NextGameSection = new HowToPlaySection(Id, ExtendedGameTemplate.Template);
        }

        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();
            // Returns true after queuing the move back.
            return true;
        }

        public bool GroupCancel(Group group, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        public void BackButtonClick(Button button, PlayerIndex whoPressed)
        {
            Back();
        }

        void Back()
        {
            // Id 0 is the section Back always goes to.
            BaseGame.Instance.NextGameSectionId = 0;
        }

        public void AwardsButtonClick(Button button, PlayerIndex whoPressed)
        {
            // Awards and Stats are built for the player who pressed, not a fixed player.
            BaseGame.Instance.NextGameSection = new AwardsListSection(whoPressed, Id, ExtendedGameTemplate.Template);
        }

        public void OtherGamesButtonClick(Button button, PlayerIndex whoPressed)
        {
            // The award is unlocked for the pressing player before the switch is queued.
            AwardManager.Instance.UnlockAward(whoPressed, "good_taste");

            // Unlike the other sections, this one takes the antialias pass and a game name instead
            // of the template.
            BaseGame.Instance.NextGameSection = new OtherGamesSection(Id, FiringRange2Game.AntialiasPass, "Firing Range 2");
        }

        public void CreditsButtonClick(Button button, PlayerIndex whoPressed)
        {
            AwardManager.Instance.UnlockAward(whoPressed, "thanks_for_playing");

            BaseGame.Instance.NextGameSection = new CreditsSection(Id, ExtendedGameTemplate.Template);
        }

        public void StatsButtonClick(Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSection = new StatsSection(whoPressed, Id, ExtendedGameTemplate.Template);
        }

        public override void MainLoop()
        {
            // Set on every loop pass, before the base loop runs.
            Player.SetPresence(GamerPresenceMode.WatchingCutScene);
            base.MainLoop();
        }
    }
}
