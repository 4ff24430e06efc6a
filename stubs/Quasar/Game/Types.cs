// Stand-in for the Quasar engine's game loop, sections, game flow and utilities (declarations and the hooks the game overrides).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.Logic { public partial class QuasarBaseGame { } }
namespace Quasar.GameUtils.Game
{
    public partial class BaseGame : Quasar.Logic.QuasarBaseGame, IDisposable { }
    public static partial class DelayedActionManager { }
}
namespace Quasar.GameUtils.XBLIG.Game
{
    public partial class XNAGame { }
    public partial class SimpleXNAGame : XNAGame { }
}
namespace Quasar.GameUtils.Sections
{
    public partial class GameSection : IDisposable { }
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
    public partial class GameData : IDisposable { }
    public partial class BaseGameData<T> : GameData { }
    public partial class PersistentGameData : IDisposable { }
    public partial class SimplePersistentGameData<T> : PersistentGameData { }
    public partial class GameSetup { }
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
