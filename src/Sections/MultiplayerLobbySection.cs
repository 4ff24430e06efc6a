/*
 * Shows the multiplayer lobby and handles leaving it. A cancel from the lobby control or from the
 * layout opens an exit confirmation, and only a Yes answer resets an active session and returns to
 * mode selection. When the shared multiplayer object begins loading a game, the next section is
 * switched by id. That handler stays registered until Dispose removes it.
 */
using System;
using Quasar.Global;
using FiringRange2.Template.Controls;
using Quasar.Language;
using Microsoft.Xna.Framework.Input;
using Quasar.Input;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.Meshes.Text;
using Quasar.GUI.Controls;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Shaders;
using FiringRange2.Logic.Stage;
using FiringRange2.Template;
using FiringRange2.Logic.Mode.Arcade;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Player;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GameUtils.Network;

namespace FiringRange2.Sections
{
    class MultiplayerLobbySection : GUISection
    {
        Lobby lobby;
        FiringRange2.Logic.Mode.Arcade.Multiplayer.Multiplayer multiplayer;

        public MultiplayerLobbySection() :
            base(25, new Layout("Garage", LanguageManager.Texts["MULTIPLAYER_TITLE"], FiringRange2.Template.ExtendedGameTemplate.Template))
        {
            lobby = new Lobby(Layout);

            lobby.OnCancel += new Action(lobby_OnCancel);
            Layout.AddControl(lobby);
            Layout.OnCancel += new Func<Layout, PlayerIndex, bool>(LayoutCancel);

            // The as cast yields null if the persistent data is of another type, which would fail
            // on the next line.
            ArcadePersistentGameData persistentData = GameManager.PersistentData as ArcadePersistentGameData;
            persistentData.Multiplayer.OnBeginLoad += new Action(OnGameStart);
            // Kept so Dispose unsubscribes from the same object it subscribed to.
            multiplayer = persistentData.Multiplayer;
        


            ButtonInstructions instructions = new ButtonInstructions(Layout);
            // The two checks are complementary: online sessions get gamercard and invite hints,
            // and all other session types get an exit hint.
            if (persistentData.Multiplayer.SessionType == SessionType.Online)
            {
                instructions.AddInstructions(InputManager.MenuInputCodes.A, "GAMERCARD".Translate());
                instructions.AddInstructions(InputManager.MenuInputCodes.Y, "INVITE".Translate());
                instructions.AddInstructions(InputManager.MenuInputCodes.RightShoulder, "INVITE_PARTY".Translate());
            }


            if (persistentData.Multiplayer.SessionType != SessionType.Online)
            {
                instructions.AddInstructions(InputManager.MenuInputCodes.Back, "EXIT".Translate());
            }
            

            Layout.AddControl(instructions);
        }

        void lobby_OnCancel()
        {
            Back();
        }

        void OnGameStart()
        {
            // Switches by section id rather than by building a section instance, as OnExitPrompt
            // does.
            BaseGame.Instance.NextGameSectionId = 11;
        }
       

        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();

            return true;
        }

        /// <summary>
        /// Only opens the prompt. Nothing changes until OnExitPrompt sees the answer, and a No
        /// leaves the lobby as it is.
        /// </summary>
        public void Back()
        {
            Layout.ShowDialog("WARNING".Translate(), "EXIT_LOBBY_PROMPT".Translate(), DialogOptions.YesNo, OnExitPrompt);
        }

        void OnExitPrompt(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.Yes)
            {
                ArcadePersistentGameData persistentData = GameManager.PersistentData as ArcadePersistentGameData;
                // Reset is called only for an active session; the move to mode selection happens
                // either way.
                if (persistentData.Multiplayer.Active)
                {
                    persistentData.Multiplayer.Reset();
                }


                BaseGame.Instance.NextGameSection = new MultiplayerModeSelectSection();
            }
        }

        public override void MainLoop()
        {
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.Customize);
            base.MainLoop();
        }

        public override void Dispose()
        {
            // The session outlives this screen, so its load handler is removed here.
            multiplayer.OnBeginLoad -= new Action(OnGameStart);
            base.Dispose();
        }
    }
}
