/*
 * Draws a single centered text box in the title font and title color, holding the translated
 * JOINING_GAME text. Its size comes from the pseudo back buffer and the template button size. It
 * keeps the JoinGameStatus it was made for but reads nothing from it.
 */
using static Quasar.Global.Layout2D;
using Quasar.Meshes.Text;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Template;
using Quasar;
using Quasar.Elements.Cameras;
using Quasar.Language;
using Quasar.GUI.Template;
using Quasar.GUI.Controls.GroupControls;

namespace FiringRange2.Template.Controls
{
    class JoinGameStatusItem : RenderItem
    {
        private TextBoxMesh statusText;
        private JoinGameStatus status;

        public JoinGameStatusItem(JoinGameStatus status)
            : base()
        {
            this.status = status;

            // With a 1280 by 720 pseudo back buffer and a 200-wide button, the offset is (0, -32)
            // and the size is 384 + 200 = 584 by 360 - 10 = 350.
            LayoutData data = new LayoutData(new Vector2(0f, -Camera2D.PseudoBackBufferWidth * 0.025f), new Vector2(Camera2D.PseudoBackBufferWidth * 0.30f + GameTemplate.Instance.GetButtonSize(null).X, Camera2D.PseudoBackBufferHeight * 0.5f - 10));
            statusText = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, data, 1, VerticalAlignment.Center), 64);
            statusText.Diffuse = GameTemplate.TitleColor;
            statusText.Text = "JOINING_GAME".Translate();
            addMesh(statusText);
        }

        protected override void DoUpdate()
        {
            base.DoUpdate();
        }
    }
}
