/*
 * A menu section where the player picks the range whose high scores to view. The selector starts
 * at the score organizer's current range filter. Interacting with it writes the chosen range back
 * as the filter and requests section 16. Cancelling from the group or the layout requests section
 * 0.
 */
using Microsoft.Xna.Framework;

using Quasar.GameUtils.Game;
using Quasar.GameUtils.Player;

using Quasar.GUI;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Controls;

using Quasar.Input;
using Quasar.Language;

using Quasar.GameUtils.Sections;

using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Scores;
using FiringRange2.Template;
using FiringRange2.Template.Controls;

namespace FiringRange2.Sections
{
    class HighscoresSelectSection : GUISection
    {
        private Selector rangeSelector;

        public HighscoresSelectSection()
            : base(30, new Layout("", LanguageManager.Texts["HIGH_SCORES_CAPS"], ExtendedGameTemplate.Template))
        {
            Group group = new Group(Layout);
            group.SetId("MainMenuGroup");

            rangeSelector = Layout.AddSelector(group, "Mode", LanguageExtender.Translate("RANGE"), true);
            rangeSelector.addOption(0, LanguageExtender.Translate("SHORT_RANGE"));
            rangeSelector.addOption(1, LanguageExtender.Translate("LONG_RANGE"));
            // Option values 0 and 1 are cast to and from ArcadePersistentGameData.Ranges, so they
            // must match that enum's values for the two ranges.
            rangeSelector.CurrentOption = (int) GameScoreManager.Instance.ScoreOrganizer.RangeFilter;
            rangeSelector.OnInteraction += OnInteraction;

            group.OnCancel += GroupCancel;
            Layout.AddControl(group);

            ButtonInstructions instructions = new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.Ok, LanguageExtender.Translate("OK"));
            instructions.AddInstructions(InputManager.MenuInputCodes.Cancel, LanguageExtender.Translate("BACK"));
            Layout.AddControl(instructions);

            Layout.AddControl(new GlobalStats(Layout));

            Layout.OnCancel += LayoutCancel;
        }

        private void OnInteraction(Button arg1, PlayerIndex arg2)
        {
            // The filter is set on the singleton score organizer, so the choice outlives this
            // section and is what the selector shows next time.
            ArcadePersistentGameData.Ranges range = (ArcadePersistentGameData.Ranges)rangeSelector.CurrentOption;
            GameScoreManager.Instance.ScoreOrganizer.RangeFilter = range;
            BaseGame.Instance.NextGameSectionId = 16;
        }

        
        /// <summary>
        /// Both cancel handlers and BackButtonClick go through Back, so every exit from this menu
        /// leads to section 0.
        /// </summary>
        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();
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

        private void Back()
        {
            BaseGame.Instance.NextGameSectionId = 0;
        }

        public override void MainLoop()
        {
            // Presence is set again on every loop iteration while this section runs, not once on
            // entry.
            Player.SetPresence(GamerPresenceMode.SelectingSettings);
            base.MainLoop();
        }
    }
}
