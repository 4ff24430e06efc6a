using Quasar.GUI;
using Quasar.GUI.Controls;

namespace FiringRange2.Template.Controls
{
    /// <summary>
    /// Lists the sessions found by Multiplayer.FindGames and joins the selected one.
    /// </summary>
    class FindGames : InteractiveControl
    {
    }
}
