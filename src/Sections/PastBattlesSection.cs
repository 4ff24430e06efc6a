/*
 * A past-battles menu screen. The constructor builds a titled layout with a past-battles control
 * and a Back hint bound to the Cancel input. Both cancel paths, from the control and from the
 * layout, call Back, which sets the multiplayer type selection section as the next game section.
 * Each main loop pass sets the player's presence to the character menu before running the base
 * loop.
 */
using System;

using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Input;
using Quasar.Language;
using Quasar.GameUtils.Game;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Stats;
using FiringRange2.Template.Controls;
using FiringRange2.Template;
using Quasar.GameUtils.Player;

namespace FiringRange2.Sections
{
	class PastBattlesSection : GUISection
	{
		#region PARTS IDENTIFIERS
		private const string MainGroup = "MainGroup";
		#endregion

		ButtonInstructions instructions;
		FiringRange2.Template.Controls.PastBattles shop;

		public PastBattlesSection() : base(21, new Layout (String.Empty, LanguageManager.Texts["PAST_BATTLES_TITLE"], ExtendedGameTemplate.Template))
		{
			Layout.OnCancel += LayoutCancel;

			shop = new FiringRange2.Template.Controls.PastBattles(Layout);
			shop.OnCancel += OnCancel;
			Layout.AddControl(shop);

			instructions = new ButtonInstructions(Layout);
			instructions.AddInstructions(InputManager.MenuInputCodes.Cancel, LanguageExtender.Translate("BACK"));
			Layout.AddControl(instructions);
		}

		private void OnCancel(FiringRange2.Template.Controls.PastBattles pb, PlayerIndex playerIndex)
		{
			Back();
		}

		public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
		{
			Back();
			return true;
		}

		private void Back()
		{
			BaseGame.Instance.NextGameSection = new MultiplayerTypeSelectSection();
		}

		public override void MainLoop()
		{
			Player.SetPresence(GamerPresenceMode.CharacterMenu);
			base.MainLoop();
		}
	}
}
