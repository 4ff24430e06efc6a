/*
 * Title text for a GUI layout, drawn at a fixed spot derived from the pseudo back buffer size and
 * tinted with the template's title colour. It copies the layout's Title at construction and again
 * on every update, so later title changes appear.
 */
using Microsoft.Xna.Framework;
using Quasar.Elements.Cameras;
using Quasar.GUI;
using Quasar.Items._2D;
using Quasar.Meshes.Text;
using FiringRange2.Template;
using Quasar.GameUtils.Template;

namespace FiringRange2.Template
{
    class ExtendedLayoutTitle : BasicText
    {
        Layout layout;

        public ExtendedLayoutTitle(Layout layout)
            : base(GameTemplate.TitleFont, new TextDrawProperties(1.0f, Vector2.Zero, HorizontalAlignment.Left), 50)
        {
            // X is a quarter of the pseudo width left of the origin, minus 207 (230 - 437), plus
            // 0.5. With a width of 1280 that is -320 - 207 + 0.5 = -526.5. Y is 0.35 of the pseudo
            // height plus 0.5.
            Transform.Translation = new Vector3(
            -Camera2D.PseudoBackBufferWidth * 0.25f + 230 - 437 + 0.5f  ,
                Camera2D.PseudoBackBufferHeight * 0.35f + 0.5f, 0);

            this.layout = layout;
            Text = layout.Title;
            Diffuse = GameTemplate.TitleColor;
        }

        protected override void DoUpdate()
        {
            // Read again each frame so the text follows changes to layout.Title.
            Text = layout.Title;

            base.DoUpdate();
        }
    }
}
