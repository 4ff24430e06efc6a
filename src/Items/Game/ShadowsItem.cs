/*
 * Draws one blob shadow per stage target, all batched in a single rectangle list mesh that is
 * rebuilt every frame: cleared, refilled from the targets, then uploaded. Each shadow sits on the
 * ground under its target. Its alpha rises to 0.75 over the first 125 timer units after spawn and
 * drops by up to 0.5 as the target climbs toward maxHeight.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;
using FiringRange2.Logic.Stage;

namespace FiringRange2.Items.Game
{
    class ShadowsItem : RenderItem
    {
        RectangleListMesh shadowMesh;
        Stage stage;

        /// <summary>
        /// Height at which the alpha reduction reaches its full 0.5. Higher targets get no further
        /// reduction.
        /// </summary>
        float maxHeight = 8.0f;

        public ShadowsItem(Stage stage)
        {
            this.stage = stage;

            shadowMesh = new RectangleListMesh(64, TextureManager.Textures["blobShadow"]);
            shadowMesh.Shader = ShaderManager.Shaders["Shadow"];
            shadowMesh.UseXZCoords = true;
            shadowMesh.FirstMaterial.SetForcedAlpha(true);

            addMesh(shadowMesh);
        }

        protected override void DoUpdate()
        {
            // The mesh is rebuilt from scratch each frame, so targets that have gone disappear
            // without any bookkeeping.
            shadowMesh.ClearRectangles();

            foreach(Target t in stage.Targets)
            {
                CheckEntity(t, t.Radius);
            }

            // Uploads the rectangles just added. Adding without this call leaves the mesh showing
            // old data.
            shadowMesh.UpdateData();

            base.DoUpdate();
        }

        /// <summary>
        /// pivotHeight receives the target's radius and sets the shadow's width to three times it.
        /// </summary>
        private void CheckEntity(Target t, float pivotHeight)
        {
            Vector3 pos = t.WorldPosition;
            float alpha = 0.75f * GameMath.Clamp(0, 1, stage.Timer.TimeSince(t.SpawnTime) / 125);
            // A fully faded-in target at height 4 gets 0.75 - 0.5 * 0.5 = 0.5 alpha.
            alpha -= 0.5f * ((float) Math.Min(pos.Y ,maxHeight) / maxHeight);
            // Projects the shadow onto the ground. The 0.01 lift below keeps it just above the
            // floor surface.
            pos.Y = 0;

            RectangleListMesh.RectangleData rect = new RectangleListMesh.RectangleData
            {
                Diffuse = new Vector4(1, 1, 1, alpha),
                Position = pos + new Vector3(0, 0.01f, 0), 
                Size = new Vector2(pivotHeight * 3, 0.65f),
            };

            shadowMesh.AddRectangle(ref rect);
        }
    }
}
