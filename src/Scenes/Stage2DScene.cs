/*
 * Builds the 2D overlay for a stage: a reticle, a black background used for the zoom effect, and a
 * target indicator. All three are bound to the same stage, and the indicator also receives the
 * camera.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Quasar.Elements;
using Quasar.Global;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Scenes;

using FiringRange2.Logic.Stage;

using FiringRange2.Items;
using FiringRange2.Items.Game;

namespace FiringRange2.Scenes
{   
    internal class Stage2DScene : Scene2D
    {
        private Stage stage;
        
        public Stage2DScene(Stage stage, Camera camera) : base()
        {
            this.stage = stage;
            
            // Crosshair (Reticle).
            Add(new ReticleItem(stage));
            // Black background (for zooming effect).
            Add(new ZoomBlackBGItem(stage));
            // Target indicator (to know where is the target).
            Add(new TargetIndicatorItem(stage, camera));
        }
    }
}
