/*
 * Control with no state of its own and type JoinInvited, added by MultiplayerJoinGameSection to
 * its layout.
 */
using Quasar.GUI;

namespace FiringRange2.Template.Controls
{
    class JoinGameStatus : Control
    {
        public const string Type = "JoinInvited";

        public override string ControlType { get { return JoinGameStatus.Type; } }

        public JoinGameStatus(Layout layout)
            : base(layout)
        {
        }
    }
}
