/*
 * Shows a full-screen sniper scope overlay while the player is zoomed in with a sniper weapon. The
 * bordered rectangle's margins are half of the buffer size minus a radius of 0.8 of the buffer
 * height, so the inner region is a centred square with that side.
 */
using Microsoft.Xna.Framework;

using Quasar;

using Quasar.Elements.Cameras;

using Quasar.Meshes;

using Quasar.Textures;

namespace FiringRange2.Items
{
    class ZoomBlackBGItem : RenderItem
    {
        private Logic.Stage.Stage stage;

        public ZoomBlackBGItem(Logic.Stage.Stage stage)
        {
            this.stage = stage;

            float radius = Camera2D.PseudoBackBufferHeight * 0.8f;

            BorderedRectangle rect = new BorderedRectangle(TextureManager.Textures["SniperZoom"], Camera2D.PseudoBackBufferSize, Vector2.Zero, new float[] { (Camera2D.PseudoBackBufferWidth - radius) * 0.5f, (Camera2D.PseudoBackBufferHeight - radius) * 0.5f, (Camera2D.PseudoBackBufferWidth - radius) * 0.5f, (Camera2D.PseudoBackBufferHeight - radius) * 0.5f }, new float[] { 0.05f, 0.05f, 0.05f, 0.05f });
            addMesh(rect);

            Visible = false;
        }

        protected override void DoUpdate()
        {
            // Checked on every update; the overlay appears only once ZoomProgress reaches 0.95, so
            // it stays hidden through most of the zoom-in.
            Visible = stage.Player.IsZoomed && stage.Player.CurrentWeapon.WeaponData.Attributes.IsSniper && stage.Player.ZoomProgress >= 0.95;

            base.DoUpdate();
        }
    }
}
