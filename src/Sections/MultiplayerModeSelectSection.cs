/*
 * Shows the multiplayer mode menu with quick join, host and find buttons. Each button replaces the
 * current section with a fresh instance of its screen. A cancel on either the button group or the
 * layout goes back to multiplayer type selection, and every pass of the main loop reports the
 * mode-select presence.
 */
using System;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Network;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Input;
using Quasar.Language;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Shaders;
using FiringRange2.Template;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Template.Controls;
using Quasar.GameUtils.Player;
using Quasar.Meshes.Text;
using Quasar.GUI.Controls.GroupControls;
using Microsoft.Xna.Framework.GamerServices;

namespace FiringRange2.Sections
{
    class MultiplayerModeSelectSection : GUISection
    {

        public MultiplayerModeSelectSection() :
            base(23, new Layout("Menu", LanguageManager.Texts["MULTIPLAYER_TITLE"], FiringRange2.Template.ExtendedGameTemplate.Template))
        {
            
            Group mainMenuGroup = new Group(Layout);

            mainMenuGroup.SetId("MainMenuGroup");
            Layout.AddButton(mainMenuGroup, "QuickJoin", "QUICK_JOIN".Translate(), QuickJoinButtonClick);
            Layout.AddButton(mainMenuGroup, "Host", "HOST_GAME".Translate(), HostGameButtonClick);
            Layout.AddButton(mainMenuGroup, "Find", "FIND_GAME".Translate(), FindGameButtonClick);

            // Cancel is wired on both the group and the layout; both handlers lead to the same
            // Back call and return true.
            mainMenuGroup.OnCancel += new Func<Group, PlayerIndex, bool>(GroupCancel);
            Layout.AddControl(mainMenuGroup);
            ButtonInstructions buttonInstructions = new ButtonInstructions(Layout);
            buttonInstructions.AddInstructions(InputManager.MenuInputCodes.A, "OK".Translate());
            buttonInstructions.AddInstructions(InputManager.MenuInputCodes.B, "BACK".Translate());
            Layout.AddControl(buttonInstructions);


            // Stats panel shown alongside the menu; no button handler here refers to it.
            Layout.AddControl(new GlobalStats(Layout));
            Layout.OnCancel += new Func<Layout, PlayerIndex, bool>(LayoutCancel);

        }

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

        /// <summary>
        /// A new section object is built on each back rather than reusing an earlier one.
        /// </summary>
        void Back()
        {
            BaseGame.Instance.NextGameSection = new MultiplayerTypeSelectSection();
        }

        /// <summary>
        /// The pressed button and the player are not used; each click only chooses the next
        /// section.
        /// </summary>
        public void QuickJoinButtonClick(Quasar.GUI.Controls.GroupControls.Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSection = new MultiplayerQuickJoinSection();
        }

        public void HostGameButtonClick(Quasar.GUI.Controls.GroupControls.Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSection = new MultiplayerHostGameSection();
        }

        public void FindGameButtonClick(Quasar.GUI.Controls.GroupControls.Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSection = new MultiplayerFindSection();
        }

        public override void MainLoop()
        {
            // Presence is set on every loop pass, before the base loop runs.
            Player.SetPresence(GamerPresenceMode.MultiplayerModeSelect);
            base.MainLoop();
        }
    }
}
