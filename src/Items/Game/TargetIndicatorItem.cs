/*
 * Draws pointer icons for stage targets that lie outside the central area of the screen. Each
 * update rebuilds the icon list from scratch. Every target is projected through the supplied
 * camera and unprojected through the scene camera into 2D screen space. Targets inside the central
 * box are skipped; the others get an icon clamped toward the screen edge and rotated toward the
 * target. The mesh data is refreshed once after the loop.
 */
namespace FiringRange2.Items.Game
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Quasar;
    using Quasar.Elements;
    using Quasar.GameUtils.Game;
    using Quasar.Global;
    using FiringRange2.Logic.Stage;
    using Quasar.Meshes;
    using Quasar.Textures;
    using Quasar.GameUtils.Logic.Mode;

    /// <summary>
    /// Element that displays the position of currently released targets.
    /// </summary>
    class TargetIndicatorItem : RenderItem
    {
        private Stage stage;
        private RectangleListMesh targetIcons;
        private Camera camera;

        public TargetIndicatorItem(Stage stage, Camera camera)
        {
            this.stage = stage;
            this.camera = camera;

            this.targetIcons = new RectangleListMesh(32, TextureManager.Textures["TargetIcon"]);

            this.addMesh(this.targetIcons);
        }

        protected override void DoUpdate()
        {
            // Cleared every frame so icons for targets that are gone or now on screen do not
            // linger.
            this.targetIcons.ClearRectangles();

            foreach(Target t in this.stage.Targets)
            {
                Vector4 p = this.camera.ProjectPoint(t.Position);
                Vector4 upRes = Scene.CurrentInstance.Camera.UnprojectPoint(p);

                // The 0.47 half-extents make the skip box 94% of the pseudo back buffer's width
                // and height.
                if(Math.Abs(upRes.X) < (Quasar.Elements.Cameras.Camera2D.PseudoBackBufferWidth * 0.47f) &&
                    Math.Abs(upRes.Y) < (Quasar.Elements.Cameras.Camera2D.PseudoBackBufferHeight * 0.47f))
                {
                    // Don't display icons on visible targets
                    continue;
                }

                RectangleListMesh.RectangleData rdata = new RectangleListMesh.RectangleData();
                rdata.Size = new Vector2(64);
                rdata.Diffuse = Vector4.One;
                // Clamped to ±0.425 of the buffer size, which is tighter than the 0.47 test, so
                // every icon sits inside the visible area rather than on its border.
                rdata.Position = new Vector3(GameMath.Clamp(-Quasar.Elements.Cameras.Camera2D.PseudoBackBufferSize * 0.425f, Quasar.Elements.Cameras.Camera2D.PseudoBackBufferSize * 0.425f, GameMath.ToVector2(upRes)), 0.0f);
                // The clamped position, measured from the screen center, gives the angle that
                // turns the icon toward its target. It is never zero, because targets near the
                // center were skipped.
                Vector2 dir = Vector2.Normalize(GameMath.ToVector2(rdata.Position));
                rdata.Rotation = GameMath.VectorAngle(dir);

                this.targetIcons.AddRectangle(ref rdata);
            }

            // Called once after all rectangles are added, so the mesh is rebuilt once per frame
            // rather than once per target.
            this.targetIcons.UpdateData();

            base.DoUpdate();
        }
    }
}
