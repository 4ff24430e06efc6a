/*
 * Non-clickable lobby control that drives the arcade multiplayer pre-game. It marks the local
 * gamer ready, offers invites and gamer cards in system link sessions, and runs the start
 * countdown. When everyone is ready and there is more than one player, readyTime marks the
 * countdown start. Only the host calls BeginLoad once READY_WAIT_TIME has passed, and alreadyBegun
 * guards that call. IsOnCountdown and CountdownTimeLeft expose this state for display.
 */
using System;
using Quasar.GUI.Controls;
using Quasar.GameUtils.Network;
using Quasar.Elements.Cameras;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.Input;
using Microsoft.Xna.Framework.Input;
using Quasar.Global;
using Quasar.GameUtils.Logic.Mode;
using PlatformInterface = Quasar.GameUtils.Game.PlatformInterface;
using FiringRange2.Logic.Mode.Arcade;


namespace FiringRange2.Template.Controls
{
    class Lobby: InteractiveControl
    {
        public const string Type = "Lobby";
        /// <summary>
        /// Countdown length in default-timer units, compared against the time since readyTime.
        /// </summary>
        public const long READY_WAIT_TIME = 5000;

        long readyTime;
        /// <summary>
        /// Set after BeginLoad so later updates do not call it again; this class never resets it.
        /// </summary>
        bool alreadyBegun;

        public override string ControlType
        {
            get { return Type; }
        }

        public override bool CheckClick(ClickType type, Vector2 position)
        {
            // The lobby never takes pointer clicks; all of its input is read in Update.
            return false;
        }

        event Action onCancel;
        public event Action OnCancel { add { onCancel += value; } remove { onCancel -= value; } }

        public Lobby(Quasar.GUI.Layout layout): base(layout)
        {
        }

        public bool IsOnCountdown 
        {
            get
            {
                var data = GameManager.PersistentData as ArcadePersistentGameData;
                // Uses the same condition that Update checks to run the countdown, so the display
                // and the start stay in step.
                return data.Multiplayer.PlayerNumber > 1 && data.Multiplayer.EveryoneReady;
            }
        }

        public int CountdownTimeLeft
        {
            // Goes negative once the wait has passed; for example, 5200 elapsed gives -200.
            get { return (int)(READY_WAIT_TIME - Timer.DefaultTimer.TimeSince(readyTime)); }
        }

        public override void Update()
        {
            var data = GameManager.PersistentData as ArcadePersistentGameData;

            // With no active session nothing runs, not even the cancel check.
            if (!data.Multiplayer.Active) return;

            if (data.Multiplayer.InLobby)
            {
                // The local gamer is marked ready on every lobby update, with no player action
                // needed.
                data.Multiplayer.LocalGamer.IsReady = true;
            }

            

            if (data.Multiplayer.SessionType == SessionType.SystemLink && data.Multiplayer.LocalGamer.SignedInGamer.IsSignedInToService)
            {
                if (InputManager.MenuSecondary() && !PlatformInterface.Instance.IsGuideVisible)
                    try
                    {
                        // Any exception from the Guide is swallowed, so a failed invite leaves the
                        // lobby running.
                        Guide.ShowGameInvite(data.Multiplayer.LocalGamer.SignedInGamer.PlayerIndex, null);
                    }
                    catch (Exception)
                    {
                    }

                if (InputManager.MenuTerciary())
                {
                    data.Multiplayer.SendPartyInvites();
                }
            }

            if (data.Multiplayer.InLobby)
            {
                if (data.Multiplayer.EveryoneReady && data.Multiplayer.PlayerNumber > 1)
                {
                    // The zero check sets the start on the first qualifying update.
                    if (readyTime == 0) readyTime = Timer.DefaultTimer.TotalTime;

                    // Only the host starts loading; the other peers only see the countdown.
                    if (data.Multiplayer.IsHost && Timer.DefaultTimer.TimeSince(readyTime) > READY_WAIT_TIME && !alreadyBegun)
                    {
                        data.Multiplayer.BeginLoad();
                        alreadyBegun = true;
                    }
                }
                else
                {
                    // While the ready condition fails, readyTime keeps moving to now, so the full
                    // wait restarts after a player leaves or becomes unready.
                    readyTime = Timer.DefaultTimer.TotalTime;
                }
            }

            if (data.Multiplayer.SessionType == SessionType.SystemLink)
            {
                PlayerIndex playerIndex = PlayerIndex.One;
                // playerIndex is passed by ref to MenuInteract and then used as the index for
                // ShowGamerCard.
                if (InputManager.MenuInteract(ref playerIndex) && data.Multiplayer.OpponentData != null)
                {
                    var gamer = data.Multiplayer.OpponentData.Gamer;
                    if (gamer != null && !PlatformInterface.Instance.IsGuideVisible)
                        try
                        {
                            PlatformInterface.Instance.ShowGamerCard(playerIndex, gamer.Gamer);
                        }
                        catch (Exception)
                        {
                        }
                }
            }

            // Handlers are raised whenever the menu cancel input is read during an active session.
            if (InputManager.MenuCancel() && onCancel != null) onCancel();
        }

        public INetworkGamer GetGamer(int index)
        {
            var data = GameManager.PersistentData as ArcadePersistentGameData;
            return data.Multiplayer.GetNetworkGamer(index);
        }
    }
}
