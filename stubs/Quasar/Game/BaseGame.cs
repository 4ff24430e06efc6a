// Stand-in for the Quasar engine's game: the section switching, extra sections and per-frame work of the game loop.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Tasks;

namespace Quasar.Logic
{
    /// <summary>The engine's base of a game.</summary>
    public partial class QuasarBaseGame
    {
    }
}

namespace Quasar.GameUtils.Game
{
    public partial class BaseGame
    {
        private readonly List<ExtraSection> extraSections = new List<ExtraSection>();
        private GameSection nextGameSection;
        private int nextGameSectionId = -1;

        public BaseGame(string containerName, bool usesStorage)
        {
            ContainerName = containerName;
            Instance = this;
        }

        /// <summary>The running game.</summary>
        public static BaseGame Instance { get; private set; }

        /// <summary>The name of the save container.</summary>
        public string ContainerName { get; private set; }

        public GameSection CurrentGameSection { get; private set; }

        /// <summary>True once the current section has run a frame, so what it shows is set up.</summary>
        internal bool CurrentSectionRan { get; private set; }

        /// <summary>True once FinishGame was called: the loop ends after this frame.</summary>
        public bool Finished { get; private set; }

        /// <summary>A section to switch to at the end of the frame.</summary>
        public GameSection NextGameSection
        {
            get { return nextGameSection; }
            set { nextGameSection = value; }
        }

        /// <summary>The id of a section to switch to at the end of the frame, through GetSection.</summary>
        public int NextGameSectionId
        {
            get { return nextGameSectionId; }
            set { nextGameSectionId = value; }
        }

        public virtual void LoadConfig() { }
        protected virtual void LoadTemplate() { }
        protected virtual void PreloadThings() { }
        public virtual void InitGame() { }
        public virtual void GoToMainScreen() { }
        protected virtual bool IsSignInSafe(PlayerIndex playerIndex, int state) { return true; }
        protected virtual bool IsMenuState(int state) { return true; }

        /// <summary>The engine opens its own screens by object, not by id: an unknown id changes nothing.</summary>
        public virtual GameSection GetSection(int sectionId)
        {
            return null;
        }

        /// <summary>Makes a section current, disposing the one before.</summary>
        protected virtual void LoadSection(GameSection section, bool initSection)
        {
            GameSection old = CurrentGameSection;
            CurrentGameSection = section;
            CurrentSectionRan = false;
            if (old != null && old != section)
                old.Dispose();
            if (initSection && !section.Initialized)
            {
                section.Initialized = true;
                section.InitSection();
            }
        }

        /// <summary>Nothing is loaded ahead: there are no asset files.</summary>
        protected void preloadAssetDir(string dir, bool textures, bool recursive)
        {
        }

        public void AddExtraSection(ExtraSection section)
        {
            if (section == null || extraSections.Contains(section))
                return;
            extraSections.Add(section);
            if (!section.Initialized)
            {
                section.Initialized = true;
                section.InitSection();
            }
        }

        public void RemoveExtraSection(ExtraSection section)
        {
            extraSections.Remove(section);
        }

        /// <summary>No device is chosen ahead; saves go through the storage manager.</summary>
        protected StorageDevice PlayerStorageDevice(PlayerIndex playerIndex)
        {
            return null;
        }

        /// <summary>The request is answered at once; the storage manager finds the save folder itself.</summary>
        public bool AskForStorageDevice(PlayerIndex playerIndex, Action<StorageDevice, PlayerIndex> selected)
        {
            selected(null, playerIndex);
            return true;
        }

        /// <summary>Ends the game after this frame.</summary>
        public void FinishGame()
        {
            Finished = true;
        }

        /// <summary>One frame of the game: tasks, the current and extra sections, then the scenes.</summary>
        public virtual void MainLoop()
        {
            TaskManager.RunPending();
            DelayedActionManager.Update();

            foreach (ExtraSection extra in extraSections.ToArray())
                if (extra.Priority == Priority.Below)
                    extra.MainLoop();
            if (CurrentGameSection != null)
            {
                CurrentGameSection.MainLoop();
                CurrentSectionRan = true;
            }
            foreach (ExtraSection extra in extraSections.ToArray())
                if (extra.Priority == Priority.Above)
                    extra.MainLoop();

            foreach (ExtraSection extra in extraSections.ToArray())
                extra.UpdateScenes();
            if (CurrentGameSection != null)
                CurrentGameSection.UpdateScenes();
        }

        /// <summary>Runs the start hooks in order and shows the main screen.</summary>
        internal void Start()
        {
            LoadConfig();
            LoadTemplate();
            PreloadThings();
            InitGame();
            GoToMainScreen();
            SwitchSection();
        }

        /// <summary>Applies a section change asked for during the frame.</summary>
        internal void SwitchSection()
        {
            if (nextGameSection != null)
            {
                GameSection section = nextGameSection;
                nextGameSection = null;
                nextGameSectionId = -1;
                LoadSection(section, true);
            }
            else if (nextGameSectionId >= 0)
            {
                int id = nextGameSectionId;
                nextGameSectionId = -1;
                GameSection section = GetSection(id);
                if (section != null)
                    LoadSection(section, true);
            }
        }

        /// <summary>The extra sections, current section and engine are disposed; saves happen here.</summary>
        public virtual void Dispose()
        {
            foreach (ExtraSection extra in extraSections.ToArray())
                extra.Dispose();
            extraSections.Clear();
            if (CurrentGameSection != null)
                CurrentGameSection.Dispose();
            CurrentGameSection = null;
            Quasar.Global.Engine.RunDisposeHandlers();
        }
    }

    /// <summary>Runs actions after a delay of game time.</summary>
    public static partial class DelayedActionManager
    {
        private static readonly List<KeyValuePair<long, Action>> actions = new List<KeyValuePair<long, Action>>();

        public static void AddAction(long delay, Action action)
        {
            actions.Add(new KeyValuePair<long, Action>(Quasar.Global.Timer.DefaultTimer.TotalTime + delay, action));
        }

        internal static void Update()
        {
            long now = Quasar.Global.Timer.DefaultTimer.TotalTime;
            foreach (KeyValuePair<long, Action> pair in actions.ToArray())
            {
                if (pair.Key <= now)
                {
                    actions.Remove(pair);
                    pair.Value();
                }
            }
        }
    }
}

namespace Quasar.GameUtils.Tasks
{
    /// <summary>Runs posted work at the start of the next frame, then its callback.</summary>
    public static partial class TaskManager
    {
        private static readonly Queue<Action> pending = new Queue<Action>();

        public static void Post(Action<object> task, object parameters, Action<object> finished)
        {
            pending.Enqueue(() =>
            {
                task(parameters);
                if (finished != null)
                    finished(parameters);
            });
        }

        internal static void RunPending()
        {
            int count = pending.Count;
            for (int i = 0; i < count; i++)
                pending.Dequeue()();
        }
    }
}
