/*
 * Draws a segmented progress bar as a list of textured rectangles: 16 horizontal cells or 8
 * vertical ones. The constructor fixes the orientation and cell count but adds no rectangles, so
 * nothing shows until UpdateProgress is called. Each call rebuilds every cell from scratch.
 */
using Microsoft.Xna.Framework;

using Quasar;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;

using Quasar.Global;

using FiringRange2.Logic.Mode.Arcade;

namespace FiringRange2.Items.Game.HUD
{
    class NextBar : RenderItem
    {
        private const int RECTANGLE_COUNT = 16;
        private const int V_RECTANGLE_COUNT = 8;

        public const float TOTAL_WIDTH = 166; 

        private RectangleListMesh mesh;
        private bool isVertical;

        public NextBar(bool isVertical)
        {
            this.isVertical = isVertical;

            mesh = new RectangleListMesh(isVertical ? V_RECTANGLE_COUNT : RECTANGLE_COUNT, TextureManager.Textures["HUD/ScoreBar"]);
            addMesh(mesh);
        }

        /// <summary>
        /// value is a fraction of the bar. A horizontal cell i turns red when i/16 &lt; value, so
        /// 0.5 fills cells 0 to 7, 0 fills none, and anything above 15/16 fills all of them.
        /// </summary>
        public void UpdateProgress(float value)
        {
            mesh.ClearRectangles();
            RectangleListMesh.RectangleData data = new RectangleListMesh.RectangleData();
            if (isVertical)
            {
                data.Size = new Vector2(24, 12);
            }
            else
            {
                data.Size = new Vector2(16, 16);
            }
            for (int i = 0; i < (isVertical ? V_RECTANGLE_COUNT : RECTANGLE_COUNT); i++)
            {
                float diffValue = (float)i / (float)(isVertical ? V_RECTANGLE_COUNT : RECTANGLE_COUNT);
                // The vertical bar inverts the threshold, so the cells fill from the highest index
                // down; with value 0.25, i = 7 (1-8/8 = 0) and i = 6 (1-7/8 = 0.125) are the filled
                // ones.
                if (isVertical) diffValue = 1 - (float)(i + 1) / (float)V_RECTANGLE_COUNT;

                if (isVertical)
                {
                    // Vertical cells step 12 apart in y, matching their height of 12, starting at
                    // -12. Horizontal cells step 10 apart in x, starting at 10.
                    data.Position = new Vector3(0, -12 * (i + 1), 0);
                }
                else
                {
                    data.Position = new Vector3(10 * (i + 1), 8, 0);
                }

                if (diffValue < value)
                {
                    data.Diffuse = new Vector4(1, 0, 0, 1);
                }
                else
                {
                    data.Diffuse = Vector4.One;
                }

                mesh.AddRectangle(ref data);
            }
            // Pushes the rebuilt rectangle list to the mesh once, after all cells are added.
            mesh.UpdateData();
        }
    }
}
