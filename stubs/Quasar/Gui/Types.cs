// Stand-in for the Quasar engine's GUI, template and input types (declarations).
using Microsoft.Xna.Framework;

namespace Quasar.GUI
{
    public partial class Control : System.IDisposable
    {
        public virtual string ControlType { get { return "Control"; } }
        public virtual void Update() { }
        public virtual void Dispose() { }
    }
    public partial class Layout { }
    public partial class Dialog { }
    public enum DialogResult { OK, Ok = OK, Cancel, Yes, No }
    /// <summary>Which answers a dialog takes: OK alone, OK | Cancel, or Yes/No.</summary>
    [System.Flags] public enum DialogOptions { Ok = 1, OK = Ok, Cancel = 2, OkCancel = Ok | Cancel, YesNo = 4 }
}
namespace Quasar.GUI.Controls
{
    public partial class Group : Quasar.GUI.Control { }
    public partial class InteractiveControl : Quasar.GUI.Control
    {
        public virtual bool CheckClick(ClickType clickType, Vector2 position) { return false; }
    }
    public partial class ButtonInstructions : Quasar.GUI.Control { }
    public enum ClickType { }
    public partial class GroupConfiguration { }
    public enum GroupNavigateMode { Vertical, Horizontal }
    public enum GroupHorizontalLayoutMode { Left, Center, Right }
    public partial class GroupConfigurationManager { }
}
namespace Quasar.GUI.Controls.GroupControls
{
    public partial class GroupControl : Quasar.GUI.Control { }
    public partial class Button : GroupControl { }
    public partial class Selector : Button { }
}
namespace Quasar.GUI.Elements
{
    public partial class GroupControlElement : Quasar.RenderItem { }
    public partial class GroupNode : Quasar.RenderItem { }
    public partial class LayoutElement : Quasar.RenderItem { }
    public partial class DialogNode : Quasar.RenderItem { }
}
namespace Quasar.Items._2D
{
    public partial class BasicText : Quasar.RenderItem { }
}
namespace Quasar.GUI.Template
{
    public partial class Template
    {
        public virtual Vector2 GetButtonSize(Quasar.GUI.Controls.GroupControls.Button button) { return Vector2.Zero; }
    }
}
namespace Quasar.GameUtils.Template
{
    public partial class GameTemplate : Quasar.GUI.Template.Template, System.IDisposable
    {
        public virtual Quasar.GUI.Elements.GroupControlElement CreateGroupControl(Quasar.GUI.Controls.GroupControls.GroupControl control, Quasar.GUI.Controls.Group group) { return new Quasar.GUI.Elements.GroupControlElement(control); }
        public virtual Quasar.GUI.Elements.DialogNode CreateDialog(Quasar.GUI.Layout layout, Quasar.GUI.Dialog dialog) { return new Quasar.GUI.Elements.DialogNode(dialog); }
        public virtual Quasar.GUI.Elements.GroupNode CreateGroup(Quasar.GUI.Controls.Group group) { return new Quasar.GUI.Elements.GroupNode(group); }
        public virtual Quasar.Element CreateControl(Quasar.GUI.Control control) { return null; }
        protected virtual void CreateElement(Quasar.GUI.Layout layout, Quasar.GUI.Elements.LayoutElement element) { }
        public virtual void Dispose() { }
    }
    public partial class TemplateManager { }
}
namespace Quasar.GameUtils.Template.Controls
{
    public partial class PressAToStart : Quasar.GUI.Controls.InteractiveControl { }
}
namespace Quasar.GameUtils.Sections
{
    public partial class GUISection : GameSection { }
    public static partial class MultiplayerShowResultsSection { }
    public static partial class DynamicHighScoresSection { }
    public static partial class SplashScreenSection { }
    public partial class ExceptionSection : GUISection { }
    public partial class HowToPlaySection : GUISection { }
    public partial class CreditsSection : GUISection { }
}
namespace Quasar.GameUtils.OtherGames { public partial class OtherGamesSection : Quasar.GameUtils.Sections.GUISection { } }
namespace Quasar.GameUtils.Game { public static partial class ArcadeGameTemplate { } }
namespace Quasar.Input
{
    public partial class InputManager { }
    public partial class Gamepad { public enum DeadZoneTypes { AccurateConvergent } public partial class DeadZoneSetting { } }
    public partial class DefaultXboxGamepadGroup { }
}
