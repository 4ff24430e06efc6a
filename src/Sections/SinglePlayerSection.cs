/*
 * A menu section where the player chooses short or long range and a light setting. Each range
 * button stores the range and the selected setting in ArcadePersistentGameData, then moves to
 * player mode selection. Cancel on the button group or on the layout returns to the main menu
 * through Back. The setting selector is filled with two options and preset from the stored
 * setting, so the previous choice is shown when the section opens.
 */
namespace FiringRange2.Sections
{
    using FiringRange2.Logic.Mode.Arcade;
    using FiringRange2.Template;
    using FiringRange2.Template.Controls;
    using Microsoft.Xna.Framework;
    using Quasar.GameUtils.Game;
    using Quasar.GameUtils.Logic.Mode;
    using Quasar.GameUtils.Player;
    using Quasar.GameUtils.Sections;
    using Quasar.GUI;
    using Quasar.GUI.Controls.GroupControls;
    using Quasar.Input;
    using Quasar.Language;

    /// <summary>
    /// Section used for single player range and setting selection.
    /// </summary>
    internal class SinglePlayerSection : GUISection
    {
        /// <summary>
        /// Read only when a range button is clicked; changing it alone stores nothing.
        /// </summary>
        private Selector settingSelector;

        /// <summary>
        /// Constructor
        /// </summary>
        public SinglePlayerSection()
            : base((int)ArcadeGameTemplate.MenuSections.SinglePlayer, new Layout("", LanguageManager.Texts["SINGLE_PLAYER"], ExtendedGameTemplate.Template))
        {
            Quasar.GUI.Controls.Group buttonsGroup = new Quasar.GUI.Controls.Group(this.Layout);
            buttonsGroup.SetId("MainMenuGroup");

            this.Layout.AddButton(buttonsGroup, "ShortRange", LanguageExtender.Translate("SHORT_RANGE"), this.ShortRangeButtonClick);
            this.Layout.AddButton(buttonsGroup, "LongRange", LanguageExtender.Translate("LONG_RANGE"), this.LongRangeButtonClick);

            this.settingSelector = this.Layout.AddSelector(buttonsGroup, "Setting", LanguageExtender.Translate("SETTING"), false);

            // Cancel is handled both on the button group and, further down, on the layout. Both
            // handlers call Back and return true.
            buttonsGroup.OnCancel += this.OnCancel;

            this.Layout.AddControl(buttonsGroup);

            Quasar.GUI.Controls.ButtonInstructions inst = new Quasar.GUI.Controls.ButtonInstructions(this.Layout);
            inst.AddInstructions(InputManager.MenuInputCodes.Select, LanguageExtender.Translate("OK"));
            inst.AddInstructions(InputManager.MenuInputCodes.Cancel, LanguageExtender.Translate("BACK"));

            this.Layout.AddControl(inst);

            // Each option id is also the LightSettings value it describes, so only the enum values
            // 0 and 1 are offered. The click handlers cast CurrentOption straight back to the
            // enum.
            for(int index = 0; index < 2; index++)
            {
                this.settingSelector.addOption(index, ArcadePersistentGameData.GetLightSettingDescription((ArcadePersistentGameData.LightSettings)index));
            }

            ArcadePersistentGameData apg = GameManager.PersistentData as ArcadePersistentGameData;

            // Works only because the option ids equal the enum's int values; the stored setting
            // must be 0 or 1 to match an option.
            this.settingSelector.CurrentOption = (int)apg.LightSetting;

            this.Layout.AddControl(new GlobalStats(this.Layout));

            this.Layout.OnCancel += this.OnCancel;
        }

        private bool OnCancel(Quasar.GUI.Controls.Group arg1, PlayerIndex arg2)
        {
            this.Back();

            return true;
        }

        private bool OnCancel(Layout arg1, PlayerIndex arg2)
        {
            this.Back();

            return true;
        }
        
        private void Back()
        {
            // Switches by section id rather than by creating a section instance.
            BaseGame.Instance.NextGameSectionId = (int)ArcadeGameTemplate.MenuSections.MainMenu;
        }

        /// <summary>
        /// Identical to LongRangeButtonClick except for the range value stored.
        /// </summary>
        private void ShortRangeButtonClick(Button button, PlayerIndex whoPressed)
        {
            ArcadePersistentGameData apg = GameManager.PersistentData as ArcadePersistentGameData;

            apg.Range = ArcadePersistentGameData.Ranges.Short;
            // The setting is stored only at click time, together with the range.
            apg.LightSetting = (ArcadePersistentGameData.LightSettings)this.settingSelector.CurrentOption;

            ((BaseGame)Quasar.Global.Engine.Game).NextGameSectionId = (int)ArcadeGameTemplate.MenuSections.PlayerModeSelection;
        }

        private void LongRangeButtonClick(Button button, PlayerIndex whoPressed)
        {
            ArcadePersistentGameData apg = GameManager.PersistentData as ArcadePersistentGameData;

            apg.Range = ArcadePersistentGameData.Ranges.Long;
            apg.LightSetting = (ArcadePersistentGameData.LightSettings)this.settingSelector.CurrentOption;

            ((BaseGame)Quasar.Global.Engine.Game).NextGameSectionId = (int)ArcadeGameTemplate.MenuSections.PlayerModeSelection;
        }

        /// <summary>
        /// Vital function through which every fruition is performed
        /// </summary>
        public override void MainLoop()
        {
            // Presence is set on every loop pass while the menu is open.
            Player.SetPresence(GamerPresenceMode.AtMenu);

            base.MainLoop();
        }
    }
}
