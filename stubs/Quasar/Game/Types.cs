// Stand-in for the Quasar engine's game loop, sections, game flow and utilities (declarations).
using Microsoft.Xna.Framework;

namespace Quasar.Logic { public partial class QuasarBaseGame { } }
namespace Quasar.GameUtils.Game
{
    public partial class BaseGame : Quasar.Logic.QuasarBaseGame, System.IDisposable
    {
        public virtual void LoadConfig() { }
        public virtual void InitGame() { }
        public virtual void MainLoop() { }
        protected virtual void LoadTemplate() { }
        protected virtual void LoadSection(Quasar.GameUtils.Sections.GameSection section, bool initSection) { }
        protected virtual bool IsSignInSafe(PlayerIndex playerIndex, int state) { return true; }
        protected virtual bool IsMenuState(int state) { return true; }
        public virtual Quasar.GameUtils.Sections.GameSection GetSection(int sectionId) { return null; }
        public virtual void GoToMainScreen() { }
        protected virtual void PreloadThings() { }
        public virtual void Dispose() { }
    }
    public static partial class DelayedActionManager { }
}
namespace Quasar.GameUtils.XBLIG.Game
{
    public partial class XNAGame { }
    public partial class SimpleXNAGame : XNAGame { }
}
namespace Quasar.GameUtils.Sections
{
    public partial class GameSection : System.IDisposable
    {
        public virtual void InitSection() { }
        protected virtual void initScenes() { }
        protected virtual void initRenderProcesses() { }
        public virtual void MainLoop() { }
        public virtual void Dispose() { }
    }
    public partial class ExtraSection : GameSection { }
}
namespace Quasar.GameUtils.Template.Controls { public partial class StageLoader : Quasar.GUI.Control { } }
namespace Quasar.GameUtils.Logic
{
    public partial interface IReusableEntity { }
    public partial interface ICreator<T> { }
    public partial class LazyPooledReusableEntityList<T> { }
    public partial class SingleScoreManager { }
}
namespace Quasar.GameUtils.Logic.Mode
{
    public static partial class GameManager { }
    public partial interface IStage { }
    public partial interface IStageLoader { }
    public partial class GameData : System.IDisposable
    {
        public virtual void Update() { }
        public virtual void FinishStage() { }
        public virtual void PrepareNextStage() { }
        public virtual void Dispose() { }
    }
    public partial class BaseGameData<T> : GameData
    {
        protected virtual IStage DoLoadStage() { return null; }
    }
    public partial class PersistentGameData : System.IDisposable
    {
        public virtual void Update() { }
        public virtual void Dispose() { }
        protected virtual GameData DoPrepareNextRound() { return null; }
    }
    public partial class SimplePersistentGameData<T> : PersistentGameData { }
    public partial class GameSetup
    {
        public virtual PersistentGameData SetupPersistentData() { return null; }
    }
    public partial class SinglePlayerSetup<T> : GameSetup { }
}
namespace Quasar.Global
{
    public partial class FastRandom { }
    public static partial class GameMath { }
    public static partial class Engine { }
    public partial class Timer { }
    public partial interface IPoint { }
}
namespace Quasar.GameUtils.Tasks { public static partial class TaskManager { } }
