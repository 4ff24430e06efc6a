/*
 * Builds the main menu: a button group, an instruction bar and a global stats control. Each button
 * is wired to a handler that either switches section through BaseGame or shows a dialog. Several
 * handlers branch on the platform's trial flag. In trial mode, multiplayer and high scores offer a
 * purchase dialog instead, and exiting takes two prompts. The Unlock button is added only in trial
 * mode, and MainLoop removes it once the trial flag clears; purchaseButtonRemoved makes that
 * removal happen once.
 */
using System;
using System.Collections.Generic;
using Quasar.Language;
using Quasar.GUI;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Controls;
using Quasar.GUI.Elements;
using Quasar.GameUtils.Game;
using Microsoft.Xna.Framework;
using Quasar;
using FiringRange2.Template;
using Quasar.GameUtils.Sections;

namespace FiringRange2.Sections
{
	class MainMenuSection : GUISection
	{
		/// <summary>
		/// Main menu id.
		/// </summary>
		public const int StateID = 0;

		/// <summary>
		/// Group id set in the constructor followed by the button id. CheckPurchaseButton uses it
		/// to find and remove the button.
		/// </summary>
		private const string UnlockButton = "MainMenuGroup/Unlock";
		/// <summary>
		/// Starts true so that nothing is looked up when Unlock was never added. The constructor
		/// clears it only when it adds Unlock in trial mode.
		/// </summary>
		private Boolean purchaseButtonRemoved = true;

		public MainMenuSection()
			: base(0,
				new Quasar.GUI.Layout(
					"",
                    Quasar.Language.LanguageManager.Texts["MAIN_MENU"],
					ExtendedGameTemplate.Template))
		{
			var buttonGroup = new Group(base.Layout);
			buttonGroup.SetId("MainMenuGroup");

            base.Layout.AddButton(buttonGroup, "PlayGame", LanguageExtender.Translate("SINGLE_PLAYER"), ArcadeButtonClick);

            if (Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial)
            {
                base.Layout.AddButton(buttonGroup, "Unlock", LanguageExtender.Translate("UNLOCK_FULL"), PurchaseButtonClick);
                purchaseButtonRemoved = false;
            }

            base.Layout.AddButton(buttonGroup, "Multiplayer", LanguageExtender.Translate("MULTIPLAYER"), MultiplayerButtonClick);
            base.Layout.AddButton(buttonGroup, "Customize", LanguageExtender.Translate("CUSTOMIZE_CAPS"), ShopButtonClick);
            base.Layout.AddButton(buttonGroup, "Settings", LanguageExtender.Translate("SETTINGS_CAPS"), SettingsButtonClick);
            base.Layout.AddButton(buttonGroup, "HighScores", LanguageExtender.Translate("HIGH_SCORES_CAPS"), HighScoresButtonClick);
            base.Layout.AddButton(buttonGroup, "Extras", LanguageExtender.Translate("EXTRAS_CAPS"), ExtrasButtonClick);
            base.Layout.AddButton(buttonGroup, "Exit", LanguageExtender.Translate("EXIT_CAPS"), ExitButtonClick);

			base.Layout.AddControl(buttonGroup);
            // Cancel on the button group switches to section id 3. Cancel on the layout itself,
            // wired at the end of the constructor, prompts to exit instead.
            buttonGroup.OnCancel += g_OnCancel;

            var instr = new ButtonInstructions(base.Layout);
            instr.AddInstructions(Quasar.Input.InputManager.MenuInputCodes.Ok, LanguageExtender.Translate("OK"));
            
            base.Layout.AddControl(instr);

            base.Layout.AddControl(new FiringRange2.Template.Controls.GlobalStats(base.Layout));

            base.Layout.OnCancel += OnCancel;
		}

        private bool g_OnCancel(Group arg1, Microsoft.Xna.Framework.PlayerIndex arg2)
        {
            BaseGame.Instance.NextGameSectionId = 3;

            return true;
        }

        /// <summary>
        /// In trial mode this shows an Ok/Cancel dialog routed to OnPurchaseDialog. Otherwise it
        /// disables the score manager and then opens multiplayer type selection.
        /// </summary>
        public void MultiplayerButtonClick(Button button, PlayerIndex whoPressed)
        {
            if(Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial)
            {
                Layout.ShowDialog(LanguageExtender.Translate("TRIAL_MODE_TITLE"), LanguageExtender.Translate("MULTIPLAYER_NOT_AVAILABLE_TRIAL"), DialogOptions.OkCancel, OnPurchaseDialog);
            }
            else
            {
                Scores.GameScoreManager.Instance.Enabled = false;
                BaseGame.Instance.NextGameSection = new MultiplayerTypeSelectSection();
            }
        }

        private void SettingsButtonClick(Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSectionId = 12;
        }

        private void HighScoresButtonClick(Button button, PlayerIndex whoPressed)
        {
            if (!Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial)
            {
                BaseGame.Instance.NextGameSection = new HighscoresSelectSection();
            }
            else
            {
                Layout.ShowDialog(LanguageManager.Texts["TRIAL_MODE_TITLE"], LanguageManager.Texts["SCORES_TRIAL"], DialogOptions.OkCancel, OnPurchaseDialog);
            }
        }

        /// <summary>
        /// Shared by the multiplayer and high-score trial dialogs. Only Ok starts a purchase, and
        /// it does so for the player who pressed; Cancel does nothing.
        /// </summary>
        private void OnPurchaseDialog(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.Ok)
            {
                Quasar.GameUtils.Game.PlatformInterface.Instance.TryBuy(whoPressed, Layout);
            }
        }

        private bool OnCancel(Layout layout, PlayerIndex whoPressed)
        {
            PromptExit(whoPressed);

            return true;
        }

        private void ShopButtonClick(Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSection = new ShopSection();
        }

        private void ExitButtonClick(Button button, PlayerIndex whoPressed)
        {
            PromptExit(whoPressed);
        }

        /// <summary>
        /// Reached from both the Exit button and a layout cancel. In trial mode a single-Ok trial
        /// notice appears first, and OnTrialExitDialog then shows the normal prompt, so the game
        /// ends only through OnExitDialog.
        /// </summary>
        private void PromptExit(PlayerIndex whoPressed)
        {
            if (Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial)
            {
                Layout.ShowDialog(LanguageManager.Texts["EXIT"], LanguageManager.Texts["TRIAL_EXIT_PROMPT"], DialogOptions.Ok, OnTrialExitDialog);
            }
            else
            {
                Layout.ShowDialog(LanguageManager.Texts["EXIT"], LanguageManager.Texts["EXIT_PROMPT"], DialogOptions.OkCancel, OnExitDialog);
            }
        }

        /// <summary>
        /// Ignores the result, so however the trial notice is closed, the normal Ok/Cancel exit
        /// prompt follows.
        /// </summary>
        private void OnTrialExitDialog(DialogResult result, PlayerIndex whoPressed)
        {
            Layout.ShowDialog(
                LanguageManager.Texts["EXIT"],
                LanguageManager.Texts["EXIT_PROMPT"],
                DialogOptions.OkCancel,
                OnExitDialog);
        }

        private void ExtrasButtonClick(Button button, PlayerIndex whoPressed)
        {
            // Sets the same NextGameSectionId as the other handlers, but reaches BaseGame through
            // the engine's game object rather than BaseGame.Instance.
            Quasar.Logic.QuasarBaseGame game = ((Quasar.Logic.QuasarBaseGame)Quasar.Global.Engine.Game);
            ((Quasar.GameUtils.Game.BaseGame)game).NextGameSectionId = 13;
        }

        /// <summary>
        /// Only Ok finishes the game. Cancel leaves the menu open.
        /// </summary>
        private void OnExitDialog(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.Ok)
            {
                Quasar.Logic.QuasarBaseGame game = ((Quasar.Logic.QuasarBaseGame)Quasar.Global.Engine.Game);
                ((Quasar.GameUtils.Game.BaseGame)game).FinishGame();
            }
        }

		public void PurchaseButtonClick(Button button, PlayerIndex whoPressed)
		{
			Quasar.GameUtils.Game.PlatformInterface.Instance.TryBuy(whoPressed, base.Layout);
		}

        private void ArcadeButtonClick(Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSection = new SinglePlayerSection();
        }

		/// <summary>
		/// Removes Unlock once a purchase has cleared the trial flag, provided the control is still
		/// found. The flag is set even when GetControl returns null, so later calls skip the lookup
		/// entirely.
		/// </summary>
		private void CheckPurchaseButton()
		{
			if (!purchaseButtonRemoved && !Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial)
			{
				var item = Layout.GetControl(MainMenuSection.UnlockButton);

				if (item != null) Layout.Remove(MainMenuSection.UnlockButton);
				
				purchaseButtonRemoved = true;
			}
		}

		public override void MainLoop()
		{
			// Set presence mode to "Browsing Menus"
			Quasar.GameUtils.Player.Player.SetPresence(Quasar.GameUtils.Game.GamerPresenceMode.Menus);

			// Checked on each loop call rather than once in the constructor, so Unlock disappears
			// while the menu stays open after a purchase.
			CheckPurchaseButton();

			base.MainLoop();
		}
	}
}
