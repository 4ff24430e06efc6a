/*
 * Section 27 hosting a FindGames control for locating multiplayer sessions. A successful join
 * moves to MultiplayerLobbySection. Cancel from the control or the layout goes through Back. Back
 * leaves for the mode-select section only when the search is in the Found, ErrorJoining or
 * NotFound state. In any other state it shows a warning and stays.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Input;
using Quasar.Language;
using FiringRange2.Template;
using FiringRange2.Template.Controls;

namespace FiringRange2.Sections
{
    class MultiplayerFindSection : GUISection
    {
        FindGames findGames;
        public MultiplayerFindSection()
            : base(27, new Quasar.GUI.Layout("Garage", LanguageManager.Texts["FIND_GAMES_TITLE"], ExtendedGameTemplate.Template))
        {
            findGames = new FindGames(Layout);
            // The control reports joins and cancels. Both are turned into section changes here.
            findGames.OnJoined += OnJoined;
            findGames.OnCancel += OnCancel;
            Layout.AddControl(findGames);

            ButtonInstructions instructions = new ButtonInstructions(Layout);
            // Start is hinted as search again, Confirm as join and Cancel as back.
            instructions.AddInstructions(InputManager.MenuInputCodes.Start, LanguageExtender.Translate("SEARCH_AGAIN"));
            instructions.AddInstructions(InputManager.MenuInputCodes.Confirm, LanguageExtender.Translate("JOIN"));
            instructions.AddInstructions(InputManager.MenuInputCodes.Cancel, LanguageExtender.Translate("BACK"));
            Layout.AddControl(instructions);

            Layout.OnCancel += LayoutCancel;
        }

        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        void OnJoined(FindGames findGames)
        {
            // Reached only through the control's OnJoined event.
            BaseGame.Instance.NextGameSection = new MultiplayerLobbySection();
        }

        void OnCancel(FindGames findGames, PlayerIndex whoPressed)
        {
            Back();
        }

        private void Back()
        {
            // Leaving is allowed only from the Found, ErrorJoining and NotFound states.
            switch (findGames.State)
            {
                case FindGames.FindGamesState.Found:
                case FindGames.FindGamesState.ErrorJoining:
                case FindGames.FindGamesState.NotFound:
                    BaseGame.Instance.NextGameSection = new MultiplayerModeSelectSection();
                    break;
                case FindGames.FindGamesState.Joining:
                case FindGames.FindGamesState.Joined:
                // Joining, Joined and every unlisted state keep the player here with a
                // SEARCH_IN_PROGRESS warning instead of leaving.
                default:
                    Layout.ShowMessage(
                        LanguageExtender.Translate("WARNING"),
                        LanguageExtender.Translate("SEARCH_IN_PROGRESS"));
                    break;
            }
        }

        public override void MainLoop()
        {
            // Presence is refreshed on every loop pass while this screen is open.
            Player.SetPresence(GamerPresenceMode.WatchingCutScene);


            base.MainLoop();
        }
    }
}
