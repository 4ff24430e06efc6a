// Stand-in for the Quasar engine's GUI controls: groups with focus, buttons, selectors, prompts and the press-start control.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;

namespace Quasar.GUI
{
    /// <summary>A part of a layout; the layout updates it once a frame.</summary>
    public partial class Control
    {

        public Control(Layout layout)
        {
            Layout = layout;
        }

        public Layout Layout { get; private set; }

        /// <summary>The id that paths like "group/id" name.</summary>
        public string Id { get; internal set; }

        /// <summary>Adds the lines the text screen shows for this control.</summary>
        internal virtual void Describe(List<string> lines, bool focused)
        {
        }
    }

    /// <summary>A few lines of plain text, the content of the engine's own screens.</summary>
    internal class TextControl : Control
    {
        private readonly string text;

        public TextControl(Layout layout, string text)
            : base(layout)
        {
            this.text = text;
        }

        internal override void Describe(List<string> lines, bool focused)
        {
            lines.AddRange(text.Split('\n'));
        }
    }
}

namespace Quasar.GUI.Controls
{
    /// <summary>A control that reads its own input in Update while it has the layout's focus.</summary>
    public partial class InteractiveControl
    {
        public InteractiveControl(Layout layout)
            : base(layout)
        {
        }
    }

    /// <summary>A list of buttons and selectors with one focused control.</summary>
    public partial class Group
    {
        private readonly List<GroupControl> controls = new List<GroupControl>();

        public Group(Layout layout)
            : base(layout)
        {
        }

        /// <summary>The focused control; the first one added until changed.</summary>
        public GroupControl ActiveControl { get; set; }

        /// <summary>Raised on B or Back; a handler returns true when it handled it.</summary>
        public event Func<Group, PlayerIndex, bool> OnCancel;

        internal IList<GroupControl> Controls { get { return controls; } }

        public void SetId(string id)
        {
            Id = id;
        }

        internal void Add(GroupControl control)
        {
            controls.Add(control);
            if (ActiveControl == null)
                ActiveControl = control;
        }

        internal void Remove(GroupControl control)
        {
            int index = controls.IndexOf(control);
            if (index < 0)
                return;
            controls.RemoveAt(index);
            if (ActiveControl == control)
                ActiveControl = controls.Count > 0 ? controls[Math.Min(index, controls.Count - 1)] : null;
        }

        /// <summary>
        /// Up/Down move the focus; Left/Right change a focused selector, or move the focus in a
        /// horizontal group; A clicks the focused button. Looping follows the group's config.
        /// </summary>
        internal void Navigate()
        {
            GroupConfiguration config = GroupConfigurationManager.Config.Find(Id);
            bool loop = config != null && config.Loop;
            bool horizontal = config != null && config.NavigateMode == GroupNavigateMode.Horizontal;

            if (InputManager.MenuUpRepeat())
                Move(-1, loop);
            if (InputManager.MenuDownRepeat())
                Move(1, loop);

            Selector selector = ActiveControl as Selector;
            if (InputManager.MenuLeftRepeat())
            {
                if (selector != null)
                    selector.Step(-1);
                else if (horizontal)
                    Move(-1, loop);
            }
            if (InputManager.MenuRightRepeat())
            {
                if (selector != null)
                    selector.Step(1);
                else if (horizontal)
                    Move(1, loop);
            }

            PlayerIndex who = PlayerIndex.One;
            Button button = ActiveControl as Button;
            if (button != null && InputManager.MenuInteract(ref who))
                button.Interact(who);
        }

        /// <summary>Calls every cancel handler; true when one of them handled it.</summary>
        internal bool Cancel(PlayerIndex who)
        {
            if (OnCancel == null)
                return false;
            bool handled = false;
            foreach (Func<Group, PlayerIndex, bool> handler in OnCancel.GetInvocationList())
                handled |= handler(this, who);
            return handled;
        }

        internal override void Describe(List<string> lines, bool focused)
        {
            foreach (GroupControl control in controls)
                control.Describe(lines, focused && control == ActiveControl);
        }

        public override void Dispose()
        {
            foreach (GroupControl control in controls.ToArray())
                control.Dispose();
        }

        private void Move(int step, bool loop)
        {
            if (controls.Count == 0)
                return;
            int index = controls.IndexOf(ActiveControl) + step;
            if (loop)
                index = (index + controls.Count) % controls.Count;
            if (index >= 0 && index < controls.Count)
                ActiveControl = controls[index];
        }
    }

    /// <summary>A row of button prompts, such as "(A) OK  (B) BACK".</summary>
    public partial class ButtonInstructions
    {
        private readonly List<string> instructions = new List<string>();

        public ButtonInstructions(Layout layout)
            : base(layout)
        {
        }

        public void AddInstructions(InputManager.MenuInputCodes code, string text)
        {
            instructions.Add(InputManager.GetInputGlyph(code) + " " + text);
        }

        internal override void Describe(List<string> lines, bool focused)
        {
            if (instructions.Count > 0)
                lines.Add(string.Join("  ", instructions));
        }
    }

    /// <summary>How a group navigates and is placed.</summary>
    public partial class GroupConfiguration
    {
        public bool Loop { get; set; }
        public GroupNavigateMode NavigateMode { get; set; }
        public Vector2 Position { get; set; }
        public float Margin { get; set; }
        public GroupHorizontalLayoutMode HorizontalMode { get; set; }
    }

    /// <summary>The group configurations, by group id.</summary>
    public partial class GroupConfigurationManager
    {
        private readonly Dictionary<string, GroupConfiguration> configs = new Dictionary<string, GroupConfiguration>();

        public static GroupConfigurationManager Config { get; } = new GroupConfigurationManager();

        public void AddConfig(string groupId, GroupConfiguration config)
        {
            configs[groupId] = config;
        }

        internal GroupConfiguration Find(string groupId)
        {
            GroupConfiguration config;
            return groupId != null && configs.TryGetValue(groupId, out config) ? config : null;
        }
    }
}

namespace Quasar.GUI.Controls.GroupControls
{
    /// <summary>A control inside a group.</summary>
    public partial class GroupControl
    {
        private readonly Group group;

        internal GroupControl(Group group, string id)
            : base(group.Layout)
        {
            this.group = group;
            Id = id;
        }

        /// <summary>The group the control is in.</summary>
        internal Group Owner { get { return group; } }

        public bool Focused { get { return group.ActiveControl == this; } }
    }

    /// <summary>A button with a text; A clicks it while it has the focus.</summary>
    public partial class Button
    {
        internal Button(Group group, string id, string text)
            : base(group, id)
        {
            Text = text;
        }

        public override string ControlType { get { return "Button"; } }

        public string Text { get; private set; }

        /// <summary>The size the layout's template gives buttons.</summary>
        public Vector2 Size
        {
            get { return Layout.Template != null ? Layout.Template.GetButtonSize(this) : Vector2.Zero; }
        }

        public event Action<Button, PlayerIndex> OnInteraction;
        public event Action<Control> OnRemoved;

        internal void Interact(PlayerIndex who)
        {
            if (OnInteraction != null)
                OnInteraction(this, who);
        }

        internal void RaiseRemoved()
        {
            if (OnRemoved != null)
                OnRemoved(this);
        }

        internal override void Describe(List<string> lines, bool focused)
        {
            lines.Add((focused ? "> " : "  ") + Text);
        }
    }

    /// <summary>A button with options that Left/Right step through; with loop it wraps at the ends.</summary>
    public partial class Selector
    {
        public delegate void SelectorHandler(Selector selector, int selection, string value);

        private readonly List<KeyValuePair<int, string>> options = new List<KeyValuePair<int, string>>();
        private readonly bool loop;
        private int index = -1;

        internal Selector(Group group, string id, string text, bool loop)
            : base(group, id, text)
        {
            this.loop = loop;
        }

        public override string ControlType { get { return "Selector"; } }

        /// <summary>Raised when Left/Right change the option, not when code sets CurrentOption.</summary>
        public event SelectorHandler OnChange;

        /// <summary>The id of the current option; setting an id that was not added changes nothing.</summary>
        public int CurrentOption
        {
            get { return index >= 0 ? options[index].Key : -1; }
            set
            {
                int found = options.FindIndex(option => option.Key == value);
                if (found >= 0)
                    index = found;
            }
        }

        public string CurrentOptionValue { get { return index >= 0 ? options[index].Value : string.Empty; } }

        public bool CanSelectPrevious { get { return options.Count > 1 && (loop || index > 0); } }
        public bool CanSelectNext { get { return options.Count > 1 && (loop || index < options.Count - 1); } }

        public void addOption(int id, string text)
        {
            options.Add(new KeyValuePair<int, string>(id, text));
            if (index < 0)
                index = 0;
        }

        internal void Step(int step)
        {
            if (step < 0 ? !CanSelectPrevious : !CanSelectNext)
                return;
            index = (index + step + options.Count) % options.Count;
            if (OnChange != null)
                OnChange(this, CurrentOption, CurrentOptionValue);
        }

        internal override void Describe(List<string> lines, bool focused)
        {
            lines.Add((focused ? "> " : "  ") + Text + ": " + CurrentOptionValue);
        }
    }
}

namespace Quasar.GameUtils.Template.Controls
{
    /// <summary>The title screen's control: the first pad to press A or Start is selected.</summary>
    public partial class PressAToStart
    {
        private bool selected;

        public PressAToStart(Quasar.GUI.Layout layout)
            : base(layout)
        {
        }

        public override string ControlType { get { return "PressAToStart"; } }

        /// <summary>Kept as set: one local gamer is always signed in here.</summary>
        public bool NeedsSignIn { get; set; }

        /// <summary>Kept as set: saves always have their folder here.</summary>
        public bool CheckStorage { get; set; }

        public bool MandatoryStorage { get; set; }

        public event Action<PlayerIndex> OnSelected;

        public override void Update()
        {
            PlayerIndex who = PlayerIndex.One;
            if (selected || !(InputManager.AnyPadPressed(Buttons.A, ref who) || InputManager.AnyPadPressed(Buttons.Start, ref who)))
                return;
            selected = true;
            if (OnSelected != null)
                OnSelected(who);
        }

        internal override void Describe(List<string> lines, bool focused)
        {
            lines.Add("Press (A) or (Start)");
        }
    }
}
