// Stand-in for the Quasar engine's stage loader control: prepares the next round's game data, loads its stage and builds the stage's section.
using System;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GUI;

namespace Quasar.GameUtils.Template.Controls
{
    public partial class StageLoader
    {
        private bool loading;

        public StageLoader(Layout layout)
            : base(layout)
        {
        }

        /// <summary>When true the player must press to go on once loaded; otherwise the loader goes on by itself.</summary>
        public bool NeedsUserConfirm { get; set; }

        /// <summary>The loaded stage's section, once loading has finished.</summary>
        public GameSection LoadedSection { get; private set; }

        public event Action LoadFinished;
        public event Action OnInteraction;
        public event Action LoadError;

        /// <summary>Starts loading; the stage is loaded on the next update.</summary>
        public void startLoading()
        {
            loading = true;
        }

        public override void Update()
        {
            if (!loading)
            {
                if (LoadedSection != null && NeedsUserConfirm && Quasar.Input.InputManager.MenuInteract() && OnInteraction != null)
                    OnInteraction();
                return;
            }
            loading = false;

            try
            {
                GameData game = GameManager.PersistentData.PrepareNextRound();
                game.PrepareNextStage();
                game.LoadStage();

                GameSection section = game.Loader.CreateSection(game.LoadedStage);
                IStageSection stageSection = section as IStageSection;
                if (stageSection != null)
                {
                    stageSection.InitScenes();
                    stageSection.InitRenderProcesses();
                }
                section.Initialized = true;
                LoadedSection = section;
            }
            catch (Exception)
            {
                if (LoadError != null)
                    LoadError();
                return;
            }

            if (LoadFinished != null)
                LoadFinished();
            if (!NeedsUserConfirm && OnInteraction != null)
                OnInteraction();
        }
    }
}
