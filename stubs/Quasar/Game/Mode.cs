// Stand-in for the Quasar engine's game flow: setups, persistent data, per-round game data and stage loading.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.GameUtils.Logic.Mode
{
    /// <summary>Raised by game data, e.g. when its stage finishes.</summary>
    public delegate void GameEventHandler(GameData data);

    /// <summary>Holds the current setup and its persistent data.</summary>
    public static partial class GameManager
    {
        public static GameSetup CurrentSetup { get; private set; }

        public static PersistentGameData PersistentData { get; private set; }

        public static GameData CurrentGame
        {
            get { return PersistentData != null ? PersistentData.CurrentGame : null; }
        }

        public static void SetSetup(GameSetup setup)
        {
            CurrentSetup = setup;
        }

        /// <summary>Creates the persistent data of the current setup.</summary>
        public static void StartGame()
        {
            PersistentData = CurrentSetup.SetupPersistentData();
        }

        /// <summary>Disposes the running game, if any, and forgets the setup.</summary>
        public static void Clear()
        {
            PersistentGameData data = PersistentData;
            PersistentData = null;
            CurrentSetup = null;
            if (data != null)
                data.Dispose();
        }
    }

    /// <summary>Which players take part in a game.</summary>
    public partial class GameSetup
    {
        private readonly List<PlayerIndex> playerIndices = new List<PlayerIndex>();

        public List<PlayerIndex> PlayerIndices { get { return playerIndices; } }

        public virtual PersistentGameData SetupPersistentData() { return null; }
    }

    public partial class SinglePlayerSetup<T>
    {
        public SinglePlayerSetup(T mode, PlayerIndex playerIndex)
        {
            Mode = mode;
            PlayerIndex = playerIndex;
            PlayerIndices.Add(playerIndex);
        }

        public T Mode { get; private set; }

        public PlayerIndex PlayerIndex { get; private set; }
    }

    /// <summary>Data kept for a whole game; each round gets fresh game data.</summary>
    public partial class PersistentGameData
    {
        public GameData CurrentGame { get; private set; }

        public virtual void Update()
        {
            if (CurrentGame != null)
                CurrentGame.Update();
        }

        /// <summary>Replaces the current game data with a fresh one.</summary>
        internal GameData PrepareNextRound()
        {
            ClearRound();
            CurrentGame = DoPrepareNextRound();
            return CurrentGame;
        }

        protected virtual GameData DoPrepareNextRound() { return null; }

        public void ClearRound()
        {
            GameData game = CurrentGame;
            CurrentGame = null;
            if (game != null)
                game.Dispose();
        }

        public virtual void Dispose()
        {
            ClearRound();
        }
    }

    public partial class SimplePersistentGameData<T>
    {
        public SimplePersistentGameData(T setup)
        {
            Setup = setup;
        }

        public T Setup { get; private set; }
    }

    /// <summary>A stage of the game, updated once a frame until it is finished.</summary>
    public partial interface IStage
    {
        bool IsFinished { get; }
        void Update();
        void FinishStage();
    }

    /// <summary>Loads a stage and creates the section that shows it.</summary>
    public partial interface IStageLoader
    {
        IStage LoadStage();
        Quasar.GameUtils.Sections.GameSection CreateSection(IStage stage);
    }

    /// <summary>A stage section set up by the loader before it is shown.</summary>
    public interface IStageSection
    {
        void InitScenes();
        void InitRenderProcesses();
    }

    /// <summary>The data of one stage.</summary>
    public partial class GameData
    {
        public event GameEventHandler OnStageFinished;

        /// <summary>The loaded stage.</summary>
        internal IStage LoadedStage { get; set; }

        /// <summary>The loader that makes this game's stages.</summary>
        internal virtual IStageLoader Loader { get { return null; } }

        public virtual void PrepareNextStage() { }

        /// <summary>Loads the stage for this game data.</summary>
        internal void LoadStage()
        {
            LoadedStage = DoLoadStageCore();
        }

        internal virtual IStage DoLoadStageCore() { return null; }

        public virtual void Update()
        {
            if (LoadedStage != null && !LoadedStage.IsFinished)
                LoadedStage.Update();
        }

        /// <summary>Finishes the stage and tells the listeners.</summary>
        public virtual void FinishStage()
        {
            if (LoadedStage != null && !LoadedStage.IsFinished)
                LoadedStage.FinishStage();
            if (OnStageFinished != null)
                OnStageFinished(this);
        }

        public virtual void Dispose()
        {
            IDisposable stage = LoadedStage as IDisposable;
            LoadedStage = null;
            if (stage != null)
                stage.Dispose();
        }
    }

    public partial class BaseGameData<T> where T : class, IStage
    {
        private readonly IStageLoader stageLoader;

        public BaseGameData(PersistentGameData persistentData, IStageLoader stageLoader)
        {
            this.stageLoader = stageLoader;
        }

        /// <summary>The loaded stage.</summary>
        public T Stage { get { return LoadedStage as T; } }

        internal override IStageLoader Loader { get { return stageLoader; } }

        internal override IStage DoLoadStageCore()
        {
            return DoLoadStage();
        }

        protected virtual IStage DoLoadStage()
        {
            return stageLoader.LoadStage();
        }
    }
}
