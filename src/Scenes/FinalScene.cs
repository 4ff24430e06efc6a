/*
 * Full-screen post-process pass over the rendered scene texture, with its shader chosen by the
 * arcade light setting. Day uses "Final" with a warm diffuse tint and night uses "NightVision".
 * The constructor adds one float and one Vector4 shader parameter. When a stage is given, Update
 * damps the float toward 1 while the stage is not playable and toward 0 while it is, and sets the
 * vector to a fresh random value each frame. Without a stage, both parameters stay at zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Scenes;
using Quasar.Shaders;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Logic.Stage;
using Quasar;
using Quasar.Elements.Cameras;
namespace FiringRange2.Scenes
{
    class FinalScene : PostprocessScene
    {
        Stage stage;
        Quasar.Elements.Camera gameCamera;

        /// <summary>
        /// Write-only. It sets the post-process material's diffuse colour including alpha.
        /// </summary>
        public Vector4 Color { set { PostProcess.Material.DiffuseWithAlpha = value; } }

        public FinalScene(Quasar.Elements.Camera gameCamera, Texture2D texture, Stage stage)
            :base(texture)
        {
            this.stage = stage;
            this.gameCamera = gameCamera;

            ArcadePersistentGameData data = GameManager.PersistentData as ArcadePersistentGameData;

            // Any other light setting keeps the base class's default shader and diffuse.
            switch (data.LightSetting)
            {
                case ArcadePersistentGameData.LightSettings.Day:
                    PostProcess.Mesh.Shader = ShaderManager.Shaders["Final"];
                    PostProcess.Mesh.Diffuse = GameMath.RGBToVector(242, 194, 72);
                    break;
                case ArcadePersistentGameData.LightSettings.Night:
                    PostProcess.Mesh.Shader = ShaderManager.Shaders["NightVision"];
                    break;  
            }

            // These entries must exist before Update, which writes index 0 of each list.
            PostProcess.Material.Vector4Parameters.Add(Vector4.Zero);
            PostProcess.Material.FloatParameters.Add(0);
        }

        public FinalScene(Quasar.Elements.Camera gameCamera, Texture2D texture)
            : this( gameCamera, texture, null)
        {

        }

        public override void Update()
        {
            if (stage != null)
            {
                // GameMath.Damping with factor 0.95 moves the value gradually instead of switching
                // it at once when the playable state changes.
                this.PostProcess.Material.FloatParameters[0] = GameMath.Damping(this.PostProcess.Material.FloatParameters[0], stage.IsInPlayableState ? 0 : 1, 0.95f);
                this.PostProcess.Material.Vector4Parameters[0] = GameMath.RandomVector4();
            }

            base.Update();
        }
    }
}
