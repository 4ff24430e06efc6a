/*
 * Menu entries that draw a GUI button or selector as a background rectangle with text and play
 * audio on input. MenuButtonItem subscribes to its button's interaction and removal events and
 * removes itself from its parent when the button is removed. On each update it recolors the text
 * and background from the button's focus. MenuSelectorItem adds a right-aligned value text,
 * rebuilt on each update with arrows for the available directions, and plays the selector sound
 * instead of the interaction sound. Both unsubscribe in Dispose.
 */
using FiringRange2.Config;
using Quasar;
using Quasar.GameUtils.Config;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Template.Controls;
using Quasar.Global;
using Quasar.GUI;
using Quasar.GUI.Elements;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Microsoft.Xna.Framework;

namespace FiringRange2.Template
{
    public class MenuButtonItem : GroupControlElement
    {
        private Button button;

        protected TextMesh text;
        protected RenderItem textItem;
        private Sized2DRectangleMesh bgMesh;

        public MenuButtonItem(Button button) : base(button)
        {
            textItem = new RenderItem();
         
			// The text sits in a child item offset by -95% of the button width in X and half its
			// height in Y. For example, a 200×40 button gives (-190, 20).
			textItem.Transform.Translation = new Vector3(-button.Size.X * 0.95f, button.Size.Y * 0.5f, 0f);
            
			addChild(textItem);

            bgMesh = new Sized2DRectangleMesh(new Vector2(button.Size.X, button.Size.Y), (GameTemplate.TitleColor));
            bgMesh.Offset = new Vector2(-button.Size.X * 0.5f + 0.5f, (button.Size.Y) * 0.5f + 0.5f);
            bgMesh.Alpha = 0.0f;
            addMesh(bgMesh);
            
            text = new TextMesh(ExtendedGameTemplate.MenuFont, new TextDrawProperties(2f, new Vector2(0, 0), HorizontalAlignment.Left), 30, true);
            text.Offset = new Vector2(0.5f, 0.5f + 2.5f);
            text.Text = button.Text;
            text.Scale = 1f;
            textItem.addMesh(text);

            this.button = button;
            button.OnInteraction += OnInteraction;
            button.OnRemoved += OnRemoved;
        }

        void OnRemoved(Control c)
        {
            if (Parent != null)
            {
                Parent.removeChild(this);
            }
        }

        protected virtual void OnInteraction(Button buttonPressed, PlayerIndex whoPressed)
        {
            GameTemplate.InteractionAudio.Start();
        }

        protected override void DoUpdate()
        {
            if (button.Focused)
            {
                text.FirstMaterial.Diffuse = Vector3.Zero;
                // Background alpha is 0.75 in both states. Focus swaps the colors: black text on a
                // title-colored background when focused, and title-colored text on a black
                // background otherwise.
                bgMesh.FirstMaterial.Alpha = 0.75f;
                bgMesh.Diffuse = GameTemplate.TitleColor;
            }
            else
            {
            	bgMesh.FirstMaterial.Alpha = 0.75f;
                text.FirstMaterial.Diffuse = GameTemplate.TitleColor;
                bgMesh.Diffuse = new Vector3(0f);
            }

            base.DoUpdate();
        }

        public Quasar.Element Element
        {
            get
            {
                return this;
            }
        }

        public override void Dispose()
        {
            if (button != null)
            {
                button.OnInteraction -= OnInteraction;
                button.OnRemoved -= OnRemoved;
            }
            // Clearing the reference makes a second Dispose skip the unsubscribe.
            button = null;
            base.Dispose();
        }
    }

    public class MenuSelectorItem : MenuButtonItem
    {
        protected TextMesh selectorText;
        private Selector selector;


        public MenuSelectorItem(Selector selector) : base(selector)
        {
            selector.OnChange += OnChange;
            this.selector = selector;

            selectorText = new TextMesh(ExtendedGameTemplate.MenuFont, new TextDrawProperties(2f, new Vector2(0, 0), HorizontalAlignment.Right), 30, true);
            selectorText.Offset = new Vector2(0.5f, 0.5f+2.5f);
            selectorText.Scale = 1f;
            // X is -5% of the selector width plus 0.5, so a width of 200 gives -9.5. Y is half the
            // height plus 2.5.
            selectorText.Offset = new Vector2(-selector.Size.X * 0.05f + 0.5f, (selector.Size.Y) * 0.5f + 2.5f);
            addMesh(selectorText);
        }

        private void OnChange(Selector selectorChanged, int selection, string value)
        {
            GameTemplate.SelectorAudio.Start();
        }

        protected override void OnInteraction(Button buttonPressed, PlayerIndex whoPressed)
        {
            GameTemplate.SelectorAudio.Start();
        }

        protected override void DoUpdate()
        {
            base.DoUpdate();

            selectorText.StringBuilder.Length = 0;
            // When there is no previous option a single space replaces "< ", and with no next
            // option nothing is appended. The first of several options therefore reads " value >".
            selectorText.StringBuilder.Append(selector.CanSelectPrevious ? "< " : " ");
            selectorText.StringBuilder.Append(selector.CurrentOptionValue);
            selectorText.StringBuilder.Append(selector.CanSelectNext ? " >" : "");
            
            // Focused value text turns black, matching the button text over its title-colored
            // background.
            if (selector.Focused)
            {
                selectorText.FirstMaterial.Diffuse = Vector3.Zero;
            }
            else
            {
                selectorText.FirstMaterial.Diffuse = GameTemplate.TitleColor;
            }
        }

        public override void Dispose()
        {
            if (selector != null)
            {
                selector.OnChange -= OnChange;
            }
            selector = null;
            base.Dispose();
        }
    }
}
