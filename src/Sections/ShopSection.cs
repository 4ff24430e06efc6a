/*
 * Customize section with id 21 that wraps a Shop control. Cancel from the shop or the layout sets
 * the next section id to 0. Dispose saves storage at once before the base dispose runs, so changes
 * made in the shop are written when the section is torn down.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.Language;
using FiringRange2.Template;
using Quasar.GameUtils.Template;
using FiringRange2.Template.Controls;

namespace FiringRange2.Sections
{
    class ShopSection : GUISection
    {
        /// <summary>
        /// Constant holding a group name.
        /// </summary>
        const string MainGroup = "MainGroup";

        ButtonInstructions instructions;
        Shop shop;

        public ShopSection() :
            base(21, new Quasar.GUI.Layout("", LanguageManager.Texts["CUSTOMIZE_CAPS"], ExtendedGameTemplate.Template))
        {   
            Layout.OnCancel += LayoutCancel;

            shop = new Shop(Layout);
            shop.OnCancel += ShopCancel;
            // The shop raises OnChange, which is also called once during construction.
            shop.OnChange += OnChange;

            Layout.AddControl(shop);


            instructions = new ButtonInstructions(Layout);
            // Only the Cancel input is hinted, as back.
            instructions.AddInstructions(InputManager.MenuInputCodes.Cancel, LanguageExtender.Translate("BACK"));

            OnChange();
            Layout.AddControl(instructions);
        }

        protected void OnChange()
        {

        }

        void ShopCancel()
        {
            Back();
        }

        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        void Back()
        {
            // Section id 0 is the only exit from this screen.
            BaseGame.Instance.NextGameSectionId = 0;
        }

        public override void MainLoop()
        {
            // Presence is set on every loop pass while this screen is open.
            Player.SetPresence(GamerPresenceMode.CustomizingCharacterOrSkill);

            base.MainLoop();
        }

        public override void Dispose()
        {
            // Runs before base.Dispose, so saving happens while the section is still intact.
            StorageManager.Instance.SaveNow();
            base.Dispose();
        }
    }
}
