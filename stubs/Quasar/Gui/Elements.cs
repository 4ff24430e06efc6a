// Stand-in for the Quasar engine's GUI elements: the render items the template makes for layouts, groups, controls and dialogs.
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Meshes.Text;

namespace Quasar.GUI.Elements
{
    /// <summary>The item shown for a button or selector of a group.</summary>
    public partial class GroupControlElement
    {
        public GroupControlElement(GroupControl control)
        {
        }
    }

    /// <summary>The item holding the items of a group's controls.</summary>
    public partial class GroupNode
    {
        public GroupNode(Group group)
        {
        }
    }

    /// <summary>The root item of a layout.</summary>
    public partial class LayoutElement
    {
    }

    /// <summary>The item shown for an open dialog.</summary>
    public partial class DialogNode
    {
        public DialogNode(Dialog dialog)
        {
        }
    }
}

namespace Quasar.Items._2D
{
    /// <summary>A line of text with a colour; drawn by nobody here.</summary>
    public partial class BasicText
    {
        public BasicText(BitmapFont font, TextDrawProperties properties, int capacity)
        {
        }

        public string Text { get; set; }
        public Vector3 Diffuse { get; set; }
    }
}
