// Stand-in for the Quasar engine's layouts: the controls of a screen, their focus, cancel, dialogs and template-made elements.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.Input;

namespace Quasar.GUI
{
    /// <summary>
    /// A screen of controls. The first group or interactive control added gets the input; an open
    /// dialog takes the input from all controls. Elements are made by the layout's template once
    /// the layout is shown (see Element).
    /// </summary>
    public partial class Layout
    {
        private readonly string templateName;
        private readonly List<Control> controls = new List<Control>();
        private readonly List<Dialog> dialogs = new List<Dialog>();
        private readonly Dictionary<object, Element> elements = new Dictionary<object, Element>();
        private LayoutElement element;
        private long dialogShownAt;

        public Layout(string name, string title, string templateName)
        {
            Title = title;
            this.templateName = templateName;
        }

        public string Title { get; private set; }

        /// <summary>Raised on B or Back when no group or interactive control handled it; a handler returns true when it handled it.</summary>
        public event Func<Layout, PlayerIndex, bool> OnCancel;

        public bool IsDialogShown { get { return dialogs.Count > 0; } }

        /// <summary>The template registered under the layout's template name, else the current one.</summary>
        internal GameTemplate Template
        {
            get { return TemplateManager.Templates.Find(templateName) ?? GameTemplate.Instance; }
        }

        /// <summary>The root of the layout's elements, made through the template on first use.</summary>
        internal LayoutElement Element
        {
            get
            {
                if (element == null)
                {
                    element = new LayoutElement();
                    if (Template != null)
                        Template.FillLayoutElement(this, element);
                    foreach (Control control in controls)
                        CreateElement(control);
                    if (dialogs.Count > 0)
                        CreateDialogElement(dialogs[0]);
                }
                return element;
            }
        }

        /// <summary>The control that gets the input: the first non-empty group or interactive control.</summary>
        private Control Focused
        {
            get { return controls.Find(c => c is InteractiveControl || (c is Group && ((Group)c).Controls.Count > 0)); }
        }

        public void AddControl(Control control)
        {
            controls.Add(control);
            if (element != null)
                CreateElement(control);
        }

        public Button AddButton(Group group, string id, string text, Action<Button, PlayerIndex> onInteraction)
        {
            Button button = new Button(group, id, text);
            if (onInteraction != null)
                button.OnInteraction += onInteraction;
            AddToGroup(group, button);
            return button;
        }

        public Selector AddSelector(Group group, string id, string text, bool loop)
        {
            Selector selector = new Selector(group, id, text, loop);
            AddToGroup(group, selector);
            return selector;
        }

        /// <summary>The control at "id" or "group/id", or null.</summary>
        public Control GetControl(string path)
        {
            string[] parts = path.Split('/');
            Control control = controls.Find(c => c.Id == parts[0]);
            if (parts.Length == 1)
                return control;
            Group group = control as Group;
            if (group == null)
                return null;
            foreach (GroupControl child in group.Controls)
                if (child.Id == parts[1])
                    return child;
            return null;
        }

        /// <summary>Removes the control at "id" or "group/id"; a button raises OnRemoved.</summary>
        public void Remove(string path)
        {
            Control control = GetControl(path);
            if (control == null)
                return;
            GroupControl groupControl = control as GroupControl;
            if (groupControl != null)
                groupControl.Owner.Remove(groupControl);
            else
                controls.Remove(control);
            Button button = control as Button;
            if (button != null)
                button.RaiseRemoved();
            DropElement(control);
            control.Dispose();
        }

        public void ShowDialog(string title, string text, DialogOptions options, Action<DialogResult, PlayerIndex> callback)
        {
            ShowDialog(title, text, options, 0, callback);
        }

        /// <summary>Shows a dialog (after any open one) that takes no answer before delay ms of game time.</summary>
        public void ShowDialog(string title, string text, DialogOptions options, int delay, Action<DialogResult, PlayerIndex> callback)
        {
            dialogs.Add(new Dialog(title, text, options, delay, callback));
            if (dialogs.Count == 1)
                OpenFirstDialog();
        }

        public void ShowMessage(string title, string text)
        {
            ShowDialog(title, text, DialogOptions.Ok, null);
        }

        /// <summary>
        /// One frame of input: an open dialog takes it all; else every control but the groups is
        /// updated, the focused group navigates, and B or Back goes to the focused group's OnCancel,
        /// then to the layout's when the group did not handle it. A focused interactive control
        /// handles its own cancel.
        /// </summary>
        public void Update()
        {
            if (dialogs.Count > 0)
            {
                UpdateDialog();
                return;
            }

            Control focus = Focused;
            foreach (Control control in controls.ToArray())
            {
                if (!controls.Contains(control))
                    continue;
                if (control is Group)
                {
                    if (control == focus)
                        ((Group)control).Navigate();
                }
                else
                {
                    control.Update();
                }
                if (dialogs.Count > 0)
                    return;
            }

            PlayerIndex who = PlayerIndex.One;
            if (focus is InteractiveControl || !InputManager.MenuCancelOrBack(ref who))
                return;
            Group group = focus as Group;
            if (group != null && group.Cancel(who))
                return;
            if (OnCancel != null)
                foreach (Func<Layout, PlayerIndex, bool> handler in OnCancel.GetInvocationList())
                    handler(this, who);
        }

        /// <summary>The text screen's view: title, controls (focused one marked '>'), and an open dialog.</summary>
        public string Describe()
        {
            List<string> lines = new List<string>();
            if (!string.IsNullOrEmpty(Title))
                lines.Add(Title);
            Control focus = Focused;
            foreach (Control control in controls)
                control.Describe(lines, control == focus && dialogs.Count == 0);
            if (dialogs.Count > 0)
            {
                Dialog dialog = dialogs[0];
                lines.Add("[" + dialog.Title + "]");
                lines.Add(dialog.Text);
                if ((dialog.Options & DialogOptions.YesNo) != 0)
                    lines.Add("(A) Yes  (B) No");
                else if ((dialog.Options & DialogOptions.Cancel) != 0)
                    lines.Add("(A) OK  (B) Cancel");
                else
                    lines.Add("(A) OK");
            }
            return string.Join("\n", lines);
        }

        /// <summary>Disposes the controls and the elements made for them.</summary>
        internal void Dispose()
        {
            foreach (Control control in controls)
                control.Dispose();
            foreach (Element child in elements.Values)
                child.Dispose();
            elements.Clear();
        }

        /// <summary>A answers OK or Yes; B answers Cancel or No, when the dialog has that answer.</summary>
        private void UpdateDialog()
        {
            Dialog dialog = dialogs[0];
            if (Timer.DefaultTimer.TimeSince(dialogShownAt) < dialog.Delay)
                return;
            bool yesNo = (dialog.Options & DialogOptions.YesNo) != 0;
            bool canCancel = yesNo || (dialog.Options & DialogOptions.Cancel) != 0;
            PlayerIndex who = PlayerIndex.One;
            DialogResult result;
            if (InputManager.MenuInteract(ref who))
                result = yesNo ? DialogResult.Yes : DialogResult.OK;
            else if (canCancel && InputManager.MenuCancel(ref who))
                result = yesNo ? DialogResult.No : DialogResult.Cancel;
            else
                return;

            dialogs.RemoveAt(0);
            DropElement(dialog);
            if (dialogs.Count > 0)
                OpenFirstDialog();
            dialog.Answer(result, who);
        }

        private void OpenFirstDialog()
        {
            dialogShownAt = Timer.DefaultTimer.TotalTime;
            if (element != null)
                CreateDialogElement(dialogs[0]);
        }

        private void AddToGroup(Group group, GroupControl control)
        {
            group.Add(control);
            if (element == null || !controls.Contains(group) || Template == null)
                return;
            Element node;
            elements.TryGetValue(group, out node);
            Attach(control, Template.CreateGroupControl(control, group), node ?? element);
        }

        private void CreateElement(Control control)
        {
            GameTemplate template = Template;
            if (template == null)
                return;
            Group group = control as Group;
            if (group == null)
            {
                Attach(control, template.CreateControl(control), element);
                return;
            }
            GroupNode node = template.CreateGroup(group);
            Attach(group, node, element);
            foreach (GroupControl child in group.Controls)
                Attach(child, template.CreateGroupControl(child, group), node != null ? node : (Element)element);
        }

        private void CreateDialogElement(Dialog dialog)
        {
            if (Template != null)
                Attach(dialog, Template.CreateDialog(this, dialog), element);
        }

        private void Attach(object owner, Element child, Element parent)
        {
            if (child == null)
                return;
            parent.addChild(child);
            elements[owner] = child;
        }

        private void DropElement(object owner)
        {
            Element child;
            if (!elements.TryGetValue(owner, out child))
                return;
            elements.Remove(owner);
            if (child.Parent != null)
                child.Parent.removeChild(child);
            child.Dispose();
        }
    }

    /// <summary>A question or message over a layout, answered with A or B.</summary>
    public partial class Dialog
    {
        private readonly Action<DialogResult, PlayerIndex> callback;

        internal Dialog(string title, string text, DialogOptions options, int delay, Action<DialogResult, PlayerIndex> callback)
        {
            Title = title;
            Text = text;
            Options = options;
            Delay = delay;
            this.callback = callback;
        }

        public string Title { get; private set; }
        public string Text { get; private set; }
        public DialogOptions Options { get; private set; }

        /// <summary>Game time in ms before the dialog takes an answer.</summary>
        internal int Delay { get; private set; }

        public event Action<Dialog, DialogResult> OnInteraction;

        internal void Answer(DialogResult result, PlayerIndex who)
        {
            if (OnInteraction != null)
                OnInteraction(this, result);
            if (callback != null)
                callback(result, who);
        }
    }

    /// <summary>A scene holding a layout's elements; making it shows the layout, so its template builds the elements.</summary>
    public class LayoutScene : Quasar.Scene
    {
        public LayoutScene(Layout layout)
        {
            Layout = layout;
            Add(layout.Element);
        }

        /// <summary>The layout the scene shows.</summary>
        internal Layout Layout { get; private set; }
    }
}
