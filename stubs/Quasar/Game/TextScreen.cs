// Stand-in for the screen: prints what the current section shows as text, when it changed.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Elements;
using Quasar.Items._2D;
using Quasar.Meshes;
using Quasar.Meshes.Text;

namespace Quasar.GameUtils.XBLIG.Game
{
    /// <summary>
    /// Shows the section's class name, its layouts (title, controls, focus, dialog) and the text of
    /// every visible text mesh of its enabled scenes.
    /// </summary>
    internal class TextScreen
    {
        private readonly TextWriter output;
        private string last;

        public TextScreen(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>Prints the screen if it changed; past the start, a section that has not run a frame yet is shown after it has.</summary>
        public void Show(BaseGame game, bool atStart = false)
        {
            if (!atStart && !game.CurrentSectionRan)
                return;
            string screen = Describe(game.CurrentGameSection);
            if (screen == last)
                return;
            last = screen;
            output.WriteLine(screen);
            output.Flush();
        }

        /// <summary>The text of what a section shows.</summary>
        internal static string Describe(GameSection section)
        {
            StringBuilder sb = new StringBuilder();
            if (section == null)
                return "";
            sb.Append("== ").AppendLine(section.GetType().Name);
            foreach (Scene scene in section.Scenes)
            {
                if (!scene.Enabled)
                    continue;
                LayoutScene layoutScene = scene as LayoutScene;
                if (layoutScene != null)
                    sb.AppendLine(layoutScene.Layout.Describe());
                foreach (Element item in scene.Items)
                    AppendTexts(item, layoutScene != null, sb);
            }
            return sb.ToString().TrimEnd();
        }

        /// <summary>Appends the visible texts of an element tree; in a layout, what Describe shows is skipped.</summary>
        private static void AppendTexts(Element element, bool inLayout, StringBuilder sb)
        {
            if (!element.Visible)
                return;
            if (inLayout && (element is GroupControlElement || element is DialogNode || element is BasicText))
                return;
            RenderItem item = element as RenderItem;
            if (item != null)
            {
                foreach (Mesh mesh in item.Meshes)
                {
                    TextMesh text = mesh as TextMesh;
                    if (text != null && text.Visible && text.Alpha > 0f && !string.IsNullOrWhiteSpace(text.Text))
                        sb.Append("  ").AppendLine(text.Text.Trim());
                }
            }
            foreach (Element child in element.Children)
                AppendTexts(child, inLayout, sb);
        }
    }
}
