/*
 * Shows a title screen made of a background scene with three textured images and a press-to-start
 * control. When a player confirms, it starts an arcade game for that player and switches to the
 * main menu section. The constructor resets game and input state and configures the control,
 * initRenderProcesses builds the images, and OnSelected handles the confirmation.
 */
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Template;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Quasar;
using Quasar.Elements.Cameras;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Network;
using Quasar.GameUtils.Sections;
using Quasar.Input;
using Quasar.Particles;
using Quasar.Scenes;
using Quasar.GameUtils.Template.Controls;
using Microsoft.Xna.Framework.Graphics;
using Quasar.GUI.Template;
using Quasar.GameUtils.Template;
using System.Collections.Concurrent;
using Quasar.Meshes;
using Quasar.Global;
using Quasar.GameUtils;
using Quasar.GameUtils.Game;
using Quasar.Textures;
using Quasar.GameUtils.Logic;


namespace FiringRange2.Sections
{
    class FiringRangeSplashSection : GUISection
    {
        /// <summary>
        /// Title screen id; the main menu goes back to it on cancel.
        /// </summary>
        public const int StateID = 3;

        private PressAToStart pressAToStart;

        /// <summary>
        /// Initializes a new instance of the <see cref="FiringRangeSplashSection"/> class.
        ///  </summary>
        public FiringRangeSplashSection():
            base(StateID, new Quasar.GUI.Layout("", "", ExtendedGameTemplate.Template))
        {
            // Clears earlier game state and input indices, so no player or setup from a previous
            // session is active while the title screen waits for a new player.
            GameManager.Clear();
            InputManager.ClearIndices();
            bool needsSignIn = true;
            pressAToStart = new PressAToStart(Layout);
            
            // Sign-in is required and storage is checked, but MandatoryStorage is false.
            pressAToStart.NeedsSignIn = needsSignIn;
            pressAToStart.CheckStorage = true;
            pressAToStart.MandatoryStorage = false;
            // OnSelected receives the PlayerIndex of the player who confirmed.
            pressAToStart.OnSelected += OnSelected;
            Layout.AddControl(pressAToStart);
        }

        protected override void initRenderProcesses()
        {
            base.initRenderProcesses();

            Scene2D bgScene = new Scene2D();
            AddScene(bgScene, false);

            // The soldier image is 501×648. Its x offset is a quarter of the pseudo back buffer
            // width left of centre, plus 0.5. Its y offset is -H/2 + 324, so if the offset marks
            // the mesh centre, its lower edge rests on -H/2.
            Sized2DRectangleMesh mesh = new Sized2DRectangleMesh(new Vector2(501, 648), TextureManager.Textures["GUI/BGSoldier"]);
            mesh.Offset = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.25f + 0.5f, 
                                      -Camera2D.PseudoBackBufferHeight * 0.5f + mesh.Size.Y * 0.5f);
            bgScene.Add(new RenderItem(mesh));

            // The title image is 616×431. It sits 15% of the width right of centre, and its y
            // offset is H/2 - 0.6·431 = H/2 - 258.6.
            mesh = new Sized2DRectangleMesh(new Vector2(616,431), TextureManager.Textures["GUI/SplashTitle"]);
            mesh.Offset = new Vector2(Camera2D.PseudoBackBufferWidth * 0.15f,
                                      Camera2D.PseudoBackBufferHeight * 0.5f - mesh.Size.Y * 0.6f);
            bgScene.Add(new RenderItem(mesh));

            // The prompt image uses the same x offset as the title and sits 26% of the height
            // below centre.
            mesh = new Sized2DRectangleMesh(new Vector2(544, 163), TextureManager.Textures["GUI/PressATitle"]);
            mesh.Offset = new Vector2(Camera2D.PseudoBackBufferWidth * 0.15f,
                                      -Camera2D.PseudoBackBufferHeight * 0.26f);
            bgScene.Add(new RenderItem(mesh));


            // Inserted at position 0, so the background scene comes ahead of any sources the main
            // render pass already has.
            MainRenderPass.insertSource(0, bgScene);  
        }

        protected virtual void OnSelected(PlayerIndex obj)
        {
            ((FiringRange2.Template.ExtendedGameTemplate)GameTemplate.Instance).ShotAudio.Start();


            // The setup is built for the confirming player and registered before the game starts.
            // Only then is that player's index set as the input index.
            var setup = new ArcadeGameSetup(obj);
            
            GameManager.SetSetup(setup);
            GameManager.StartGame();
            InputManager.SetIndex(obj);

            BaseGame.Instance.NextGameSection = new MainMenuSection();
        }

     
    }
}
