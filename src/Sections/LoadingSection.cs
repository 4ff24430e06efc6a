/*
 * A screen section that runs a StageLoader control while a 2D loading item plays. The loader
 * starts in initScenes and reports through three callbacks. An interaction hands the loaded
 * section to the game as the next section, an error returns to the main screen, and a finished
 * load may vibrate the pads. If the section is disposed before any interaction, it disposes the
 * loaded section itself, because that section was never handed on.
 */
using FiringRange2.Config;
using FiringRange2.Template;
using FiringRange2.Template.Controls;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Template.Controls;
using Quasar.Global;
using Quasar.GUI;
using Quasar.Input;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Scenes;
using System;

namespace FiringRange2.Sections
{
    class LoadingSection : GUISection
    {
        /// <summary>
        /// Loading screen id.
        /// </summary>
        public const int StateID = ExtendedGameState.Loading;

        private StageLoader loader;

        private Scene loadingScene;
        private Items.LoadingItem loadingItem;
		private bool accepted;

        public LoadingSection() : base(11,new Layout("","",ExtendedGameTemplate.Template))
        {
            loader = new StageLoader(Layout);
            // With confirmation off, the vibration branch in OnFinishLoad runs only if
            // NeedsUserConfirm is set to true again later.
            loader.NeedsUserConfirm = false;
        	loader.LoadFinished += OnFinishLoad;
			loader.OnInteraction += this.OnInteraction;
			loader.LoadError += this.OnLoadError;
            Layout.AddControl(loader);
        }

		private void OnInteraction() {
	        this.accepted = true;

	        BaseGame.Instance.NextGameSection = this.loader.LoadedSection;
		}
		
		private void OnLoadError() {
			BaseGame.Instance.GoToMainScreen();
		}

        private void OnFinishLoad()
        {
            if (loader.NeedsUserConfirm && GameConfig.VibrationEnabled)
            {
                foreach (PlayerIndex i in GameManager.CurrentSetup.PlayerIndices)
                {
                    // The duration is 2500 / 7.5 ≈ 333.33, which Convert.ToUInt32 rounds to 333.
                    Gamepad.Instance(i).vibrateFor(0.4f, 0.4f, Convert.ToUInt32(2500f / 7.5f));
                }
            }
        }

        protected override void initScenes()
        {
            base.initScenes();

            loader.startLoading();

            loadingItem = new Items.LoadingItem();
            loadingScene = new Scene2D();
            loadingScene.Add(loadingItem);
            AddScene(loadingScene, true);

        }

        public override void MainLoop()
        {

            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.Loading);

            base.MainLoop();
        }

        public override void Dispose()
        {
			// Exceptions thrown while disposing the unclaimed section are swallowed, so
			// base.Dispose still runs.
			if (!this.accepted) {
				try {
					if (loader.LoadedSection != null) {
		            	loader.LoadedSection.Dispose();
					}
				} catch (Exception) {}
			}
            base.Dispose();
        }
    }
}
