/*
 * Lazily created single-instance 2D background scene that holds one white light, a full-height
 * 16:9 rectangle drawn by the MenuBG shader from a background texture plus three extra textures,
 * and an ambient smoke particle system. The constructor registers an engine dispose handler that
 * disposes the scene and clears the instance, so a later Instance access builds a fresh scene.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Scenes;
using Quasar.Global;
using Quasar.Elements.Cameras;
using Quasar.Meshes;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Textures;
using Quasar.Elements;
using Quasar.Shaders;
using Quasar.Particles;

namespace FiringRange2.Scenes
{
    internal class BGScene : Scene2D
    {
        private static BGScene instance = null;
        public static BGScene Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BGScene();
                }
                return instance;
            }
        }

        private ParticleSystem smoke;

        /// <summary>
        /// Clearing instance after Dispose means the next Instance access constructs a new scene
        /// instead of returning the disposed one.
        /// </summary>
        private void OnDispose()
        {
            this.Dispose();
            instance = null;
        }

        private BGScene()
        {
            Engine.RegisterDisposeHandler(OnDispose);

            Light l = new Light();
            l.Ambient = l.Diffuse = Vector3.One;
            l.Transform.Translation = new Vector3(10f,10f,10f);
            this.addLight(l);

            // Width is 16/9 of the pseudo back-buffer height, e.g. a height of 1080 gives a
            // 1920-wide rectangle.
            Sized2DRectangleMesh rect = new Sized2DRectangleMesh(new Vector2(16f/9*Camera2D.PseudoBackBufferHeight,Camera2D.PseudoBackBufferHeight)
                ,TextureManager.Textures["GUI/Background"]);
            rect.FirstMaterial.Textures.Add(TextureManager.Textures["GUI/BackgroundMask"]);
            rect.FirstMaterial.Textures.Add(TextureManager.Textures["GUI/BackgroundReflection"]);
            rect.FirstMaterial.Textures.Add(TextureManager.Textures["GUI/BackgroundReflection2"]);
            rect.Shader = ShaderManager.Shaders["MenuBG"];
            this.Add(new RenderItem(rect));

            smoke = ParticleSystem.Load("MenuAmbientSmoke");
            this.Add(smoke);
            // Sets x to half the pseudo back-buffer width and y to minus half its height.
            smoke.Transform.Translation = new Vector3(Camera2D.PseudoBackBufferSize.X/2, -Camera2D.PseudoBackBufferSize.Y/2, 0);
        }

        /// <summary>
        /// Adds nothing to the base update.
        /// </summary>
        public override void Update()
        {
            base.Update();
        }
    }
}
