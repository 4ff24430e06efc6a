/*
 * Shows the stage's heat on the HUD while the stage is playable, as a translated title, a number
 * and a progress bar, all placed from fractions of the pseudo back buffer size. Each update reads
 * the target manager's heat values and refreshes the number and the bar, and the item hides itself
 * whenever the stage is not playable.
 */
using FiringRange2.Logic.Stage;
using FiringRange2.Template;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Elements.Cameras;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes.Text;

namespace FiringRange2.Items.Game.HUD
{
    class HeatHUDItem : RenderItem
    {
        Stage stage;

        TextMesh heat;
        NextBar heatBar;

        public HeatHUDItem(Stage stage)
        {
            this.stage = stage;

            TextMesh heatTitle = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 85, Camera2D.PseudoBackBufferHeight * 0.2f - 25), HorizontalAlignment.Right), 16);
            heatTitle.Text = LanguageExtender.Translate("HEAT_HUD");
            addMesh(heatTitle);

            // The value uses the same x and the same right alignment as the title, so their right
            // edges line up, and it sits 40 units further along y.
            heat = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 85, Camera2D.PseudoBackBufferHeight * 0.2f - 25 - 40), HorizontalAlignment.Right), 16, true);
            addMesh(heat);

            heatBar = new NextBar(true);
            heatBar.Transform.Translation = new Vector3(Camera2D.PseudoBackBufferWidth * 0.45f - 20, Camera2D.PseudoBackBufferHeight * 0.2f, 0f);
            addChild(heatBar);
        }

        protected override void DoUpdate()
        {
            // Accomodate into whether or not playable state
            Visible = stage.IsInPlayableState;

            if (Visible)
            {
                // Update the heat text and bar
                heat.StringBuilder.Length = 0;
                // The number shows the effective level plus one, so a level of 0 reads as 1 and a
                // level of 2 reads as 3.
                heat.StringBuilder.AppendNumber(stage.TargetManager.EffectiveHeatLevel + 1);
                
                // The bar shows the raw heat level modulo 1, so a heat level of 2.3 fills 0.3 of
                // the bar.
                heatBar.UpdateProgress(GameMath.Mod(stage.TargetManager.HeatLevel, 1f));
            }

            base.DoUpdate();
        }
    }
}
