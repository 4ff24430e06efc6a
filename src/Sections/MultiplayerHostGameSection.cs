/*
 * Shows the host-game menu, where the player picks game visibility, weapon category and light
 * setting. Confirming on the visibility or weapon selector reads all three selectors and passes
 * them to the multiplayer setup. On success it switches to the lobby section; on failure it shows
 * an error and stays here. Cancelling from the group or the layout returns to the multiplayer mode
 * selection.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Global;
using Quasar.Language;
using Quasar.Input;
using FiringRange2.Template;
using FiringRange2.Logic.Mode.Arcade;
using static FiringRange2.Logic.Stage.Weapon;
using FiringRange2.Template.Controls;
using Quasar.GameUtils.Player;
using FiringRange2.Logic;
using FiringRange2.Logic.Mode.Arcade.Multiplayer;

namespace FiringRange2.Sections
{
    class MultiplayerHostGameSection : GUISection
    {
        public MultiplayerHostGameSection()
            : base( 26, new Layout( "Menu", LanguageManager.Texts[ "MULTIPLAYER_TITLE" ], ExtendedGameTemplate.Template ) )
        {
            Group group = new Group( Layout );
            group.SetId( "MainMenuGroup" );
            visibilitySelector = Layout.AddSelector( group, "Visibility", LanguageExtender.Translate( "GAME_TYPE" ), true );
            weaponSelector = Layout.AddSelector( group, "Weapon", LanguageExtender.Translate( "WEAPON" ), false  );
            lightSettingSelector = Layout.AddSelector( group, "Setting", LanguageExtender.Translate( "SETTING" ), false );
            group.OnCancel += GroupCancel;
            Layout.AddControl( group );

            // Interaction is wired on the visibility and weapon selectors only. The light
            // selector's value is read when either of them fires.
            visibilitySelector.OnInteraction += OnInteraction;
            weaponSelector.OnInteraction += OnInteraction;

            FillVisibility();
            FillWeapons();
            FillLightSettings();

            ButtonInstructions instr = new ButtonInstructions( Layout );
            instr.AddInstructions( InputManager.MenuInputCodes.Ok, LanguageExtender.Translate( "OK" ) );
            instr.AddInstructions( InputManager.MenuInputCodes.Back, LanguageExtender.Translate( "BACK" ) );
            Layout.AddControl( instr );
            Layout.AddControl( new GlobalStats( Layout ) );
            

            Layout.OnCancel += LayoutCancel;
        }

        private void OnInteraction( Button arg1 , PlayerIndex arg2 )
        {
            ArcadePersistentGameData persistentData = GameManager.PersistentData as ArcadePersistentGameData;

            // Option 1 is the PUBLIC entry added in FillVisibility. Any other value selects
            // Private.
            Multiplayer.HostMode hostMode = (Multiplayer.HostMode)( visibilitySelector.CurrentOption == 1 ? (int)Multiplayer.HostMode.Public : (int)Multiplayer.HostMode.Private );
            // The option index is cast straight to the enum. This relies on FillWeapons and
            // FillLightSettings using indices 0..3 and 0..1 as the enum values.
            WeaponTypes weapon = (WeaponTypes)weaponSelector.CurrentOption;
            ArcadePersistentGameData.LightSettings lightSetting = ( ArcadePersistentGameData.LightSettings )lightSettingSelector.CurrentOption;

            // SetupMultiplayer's boolean result decides between moving to the lobby and showing
            // ERROR_HOST_GAME. A failure keeps the current selections.
            bool good = persistentData.Multiplayer.SetupMultiplayer( hostMode, weapon, lightSetting );
            if ( good )
            {                
                BaseGame.Instance.NextGameSection = new MultiplayerLobbySection();
            }
            else
            {
                Layout.ShowMessage( LanguageExtender.Translate( "ERROR" ), LanguageExtender.Translate( "ERROR_HOST_GAME" ) );
            }
        }

        private void FillVisibility()
        {
            visibilitySelector.addOption( 0, LanguageExtender.Translate( "PRIVATE" ) );
            visibilitySelector.addOption( 1, LanguageExtender.Translate( "PUBLIC" ) );
            // The menu opens with Public selected.
            visibilitySelector.CurrentOption = 1;
        }

        private void FillWeapons()
        {
            // Options 0 to 3 are added as WeaponTypes values, each labelled by SkinManager. Adding
            // a weapon category means changing this bound.
            for ( int i = 0; i < 4; i++ )
            {
                weaponSelector.addOption( i, SkinManager.GetWeaponCategoryDescription( (WeaponTypes)i ) );
            }

            weaponSelector.CurrentOption = 0;
        }

        private void FillLightSettings()
        {
            for ( int i = 0; i < 2; i++ )
            {
                lightSettingSelector.addOption( i, ArcadePersistentGameData.GetLightSettingDescription( ( ArcadePersistentGameData.LightSettings ) i ) );
            }

            lightSettingSelector.CurrentOption = 0;
        }

        /// <summary>
        /// Both cancel handlers route through Back and report true.
        /// </summary>
        public bool LayoutCancel( Layout layout, PlayerIndex whoPressed )
        {
            Back();
            return true;
        }

        public bool GroupCancel( Group group, PlayerIndex whoPressed )
        {
            Back();
            return true;
        }

        private void Back()
        {
            BaseGame.Instance.NextGameSection = new MultiplayerModeSelectSection();
        }

        private Selector visibilitySelector;
        private Selector weaponSelector;
        private Selector lightSettingSelector;

        #region Overrides

        public override void MainLoop()
        {
            // Presence is set on every loop pass before the base section runs.
            Player.SetPresence( GamerPresenceMode.MainMenuUI );

            base.MainLoop();
        }

        #endregion
    }
}
