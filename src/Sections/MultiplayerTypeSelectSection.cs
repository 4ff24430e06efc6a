/*
 * Builds the main multiplayer menu with online, system link and past battles entries. Choosing a
 * network type creates a fresh session on the shared arcade game data, subscribes the static
 * session-end handler to it and moves on to MultiplayerModeSelectSection. When a session ends for
 * a reason other than Local while its stage is unfinished, the handler sends the player back to
 * the mode select screen with a disconnect message. It also resets the session and clears any
 * running round. Cancelling from the button group or the layout returns to the main menu.
 */
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Template;
using FiringRange2.Template.Controls;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Network;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template.Controls;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.Language;
using FiringRange2.Logic.Mode.Arcade.Multiplayer;

namespace FiringRange2.Sections
{
    class MultiplayerTypeSelectSection : GUISection
    {
        public MultiplayerTypeSelectSection()
            : base(Sections.Multiplayer, new Layout("Menu", LanguageManager.Texts["MULTIPLAYER_TITLE"], ExtendedGameTemplate.Template))
        {
            Group g = new Group(Layout);
            g.SetId("MainMenuGroup");

            Layout.AddButton(g, "XboxLive", LanguageExtender.Translate("XBOX_LIVE_CAPS"), PublicButtonClick);

            Layout.AddButton(g, "SystemLink", LanguageExtender.Translate("SYSTEM_LINK_CAPS"), PrivateButtonClick);

            Layout.AddButton(g, "PastBattles", LanguageExtender.Translate("PAST_BATTLES"), PastBattlesButtonClick);

            // The group and the layout each raise their own cancel event, so both are wired to
            // Back.
            g.OnCancel += GroupCancel;

            Layout.AddControl(g);

            ButtonInstructions ins = new ButtonInstructions(Layout);
            ins.AddInstructions(InputManager.MenuInputCodes.Accept, LanguageExtender.Translate("OK"));
            ins.AddInstructions(InputManager.MenuInputCodes.Back, LanguageExtender.Translate("BACK"));
            Layout.AddControl(ins);

            Layout.AddControl(new GlobalStats(Layout));

            Layout.OnCancel += LayoutCancel;
        }


        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        /// <summary>
        /// Returning true marks the cancel as handled.
        /// </summary>
        public bool GroupCancel(Group group, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        private void Back()
        {
            BaseGame.Instance.NextGameSection = new MainMenuSection();
        }

        public void PublicButtonClick(Button button, PlayerIndex whoPressed)
        {
            // Online play needs a gamer at the pressing controller who is signed in to the service
            // and allowed online sessions; otherwise an error is shown and no session is created.
            ISignedInGamer gamer = PlatformInterface.Instance.GetGamer(whoPressed);
            if (gamer != null && gamer.IsSignedInToService && gamer.AllowOnlineSessions)
            {
                ArcadePersistentGameData d = GameManager.PersistentData as ArcadePersistentGameData;
                // InitMultiplayer replaces any previous session, so the handler below is attached
                // to the new object only.
                d.InitMultiplayer(SessionType.PlayerMatch);
                d.Multiplayer.OnSessionEnd += Multiplayer_OnSessionEnd;
                BaseGame.Instance.NextGameSection = new MultiplayerModeSelectSection();
            }
            else
            {
                Layout.ShowMessage(LanguageExtender.Translate("ERROR"), LanguageExtender.Translate("ONLINE_SESSIONS_NOT_ALLOWED"));
            }
        }

        public void PrivateButtonClick(Button button, PlayerIndex whoPressed)
        {
            ISignedInGamer gamer = PlatformInterface.Instance.GetGamer(whoPressed);
            // System link only needs a signed-in gamer at the pressing controller, with no service
            // or online-session checks.
            if (gamer != null)
            {
                ArcadePersistentGameData d = GameManager.PersistentData as ArcadePersistentGameData;
                d.InitMultiplayer(SessionType.LocalMatch);
                d.Multiplayer.OnSessionEnd += Multiplayer_OnSessionEnd;
                BaseGame.Instance.NextGameSection = new MultiplayerModeSelectSection();
            }
            else
            {
                Layout.ShowMessage(LanguageExtender.Translate("ERROR"), LanguageExtender.Translate("NOT_SIGNED_IN"));
            }
        }

        /// <summary>
        /// This handler is static, so it looks up the current arcade data when the event fires
        /// instead of relying on the section that subscribed it.
        /// </summary>
        public static void Multiplayer_OnSessionEnd(SessionEndReason obj)
        {
            if (obj != SessionEndReason.Local)
            {
                ArcadePersistentGameData d = GameManager.PersistentData as ArcadePersistentGameData;
                // A session whose stage has already reached Finished is left alone, so only a
                // mid-stage end triggers the disconnect path.
                if (d.Multiplayer.StageState != Multiplayer.MultiplayerStageState.Finished)
                {
                    MultiplayerModeSelectSection s = new MultiplayerModeSelectSection();
                    BaseGame.Instance.NextGameSection = s;
                    // The message goes on the new section's layout, so it appears on the screen
                    // the player lands on.
                    s.Layout.ShowMessage(LanguageExtender.Translate("DISCONNECTED"), LanguageExtender.Translate("DISCONNECTED_FROM_GAME"));
                    d.Multiplayer.Reset();
                    // The round is cleared only when CurrentGame is set.
                    if (d.CurrentGame != null)
                    {
                        d.ClearRound();
                    }
                }
            }
        }

        void PastBattlesButtonClick(Button button, PlayerIndex whoPressed)
        {
            ArcadePersistentGameData d = GameManager.PersistentData as ArcadePersistentGameData;
            // An empty list shows an info message instead of opening the past battles screen.
            if (d.PastBattles.Battles.Count == 0)
            {
                Layout.ShowMessage(LanguageExtender.Translate("INFO"), LanguageExtender.Translate("NO_PAST_BATTLES"));
            }
            else
            {
                BaseGame.Instance.NextGameSection = new PastBattlesSection();
            }
        }


        public override void MainLoop()
        {
            // Presence is refreshed before each pass of the base loop.
            Player.SetPresence(GamerPresenceMode.AtMainMenu);
            base.MainLoop();
        }
    }
}
