// Stand-in for the Quasar engine's scores, awards, stats, storage, config, language and purchase types (declarations).
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;

namespace Quasar.GameUtils.Config
{
    public partial class ConfigSection
    {
        protected virtual void Gather() { }
        public virtual void Apply() { }
    }
    public partial class GeneralConfigSection : ConfigSection { }
    public partial class ConfigFile { }
    public partial class ConfigParameter { }
}
namespace Quasar.GameUtils.Scores
{
    public enum ScorePeriod { All, AllTime = All, Overall = All, World = All, Monthly, Weekly, Daily }
    public enum SearchMode { }
    public partial class ScoreOrganizer<T>
    {
        protected virtual int GetHighscores(List<T> space, SearchMode searchMode, PlayerIndex playerIndex, ScorePeriod scorePeriod) { return 0; }
        public virtual void NotifyScores(PlayerIndex playerIndex) { }
        public virtual void CheckPrune(List<T> list, ScorePeriod period, bool isAggregate) { }
    }
    public partial class Highscore { }
}
namespace Quasar.GameUtils.XBLIG.Scores
{
    public partial class XBLIGHighscore
    {
        public virtual void Write(BinaryWriter writer) { }
        public virtual bool Read(BinaryReader reader) { return true; }
        protected virtual void DoEncode(StringBuilder sb) { }
        public virtual long CheckSum { get { return 0; } }
        protected virtual bool DoDecode(string[] parts) { return true; }
    }
    public partial class XBLIGScoreManager<T>
    {
        public virtual void Update() { }
    }
    public partial class XBLIGDebugScoreSection<T> : Quasar.GameUtils.Sections.ExtraSection { }
}
namespace Quasar.GameUtils.Template.Controls
{
    public partial class ProHighscores<T> : Quasar.GUI.Controls.InteractiveControl { }
}
namespace Quasar.GameUtils.Awards
{
    public partial class AwardManager { }
    public partial class AwardsSection : Quasar.GameUtils.Sections.ExtraSection { }
    public partial class AwardsListSection : Quasar.GameUtils.Sections.GUISection { }
}
namespace Quasar.GameUtils.Stats { public partial class StatsManager { } public partial class StatProgress { } }
namespace Quasar.GameUtils.Sections { public partial class StatsSection : GUISection { } }
namespace Quasar.GameUtils.Storage { public partial class StorageManager { } }
namespace Microsoft.Xna.Framework.Storage
{
    public partial class StorageDevice { }
    public partial class StorageContainer { }
}
namespace Quasar.Language { public static partial class LanguageExtender { } public static partial class LanguageManager { } }
namespace Quasar.Global { public static partial class XDocHelper { } }
namespace Quasar.ContentPipeline { public partial class XmlSource { } }
namespace Quasar.GameUtils.Game { public partial class PlatformInterface { } }
namespace Quasar.GameUtils.XBLIG.Game { public static partial class XBLIGPlatformInterface { } }
