// Stand-in for the Quasar engine's scores, awards, stats, storage, config, language and purchase types (declarations).
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;

namespace Quasar.GameUtils.Config
{
    public partial class ConfigSection
    {
        /// <summary>Copies the live settings into the stored items; called before writing.</summary>
        protected internal virtual void Gather() { }

        /// <summary>Copies the stored items into the live settings; called after reading.</summary>
        public virtual void Apply() { }
    }
    public partial class GeneralConfigSection : ConfigSection { }
    public partial class ConfigFile { }
    public abstract partial class ConfigParameter { }
}
namespace Quasar.GameUtils.Scores
{
    /// <summary>All is the lowest value: the game steps from Daily down to All one value at a time.</summary>
    public enum ScorePeriod { All, AllTime = All, Overall = All, World = All, Monthly, Weekly, Daily }
    public enum SearchMode { }
    public partial class ScoreOrganizer<T> where T : Quasar.GameUtils.XBLIG.Scores.XBLIGHighscore, System.IComparable<T>, new()
    {
        protected internal virtual int GetHighscores(List<T> space, SearchMode searchMode, PlayerIndex playerIndex, ScorePeriod scorePeriod) { return FillBoard(space, scorePeriod); }
        public virtual void NotifyScores(PlayerIndex playerIndex) { }
        public virtual void CheckPrune(List<T> list, ScorePeriod period, bool isAggregate) { PruneToMax(list, period); }
    }
    public partial class Highscore { }
}
namespace Quasar.GameUtils.XBLIG.Scores
{
    public partial class XBLIGHighscore : Quasar.GameUtils.Scores.Highscore
    {
        public virtual void Write(BinaryWriter writer) { WriteBase(writer); }
        public virtual bool Read(BinaryReader reader) { return ReadBase(reader); }
        protected internal virtual void DoEncode(StringBuilder sb) { EncodeBase(sb); }
        public virtual long CheckSum { get { return 0; } }
        protected virtual bool DoDecode(string[] parts) { return DecodeBase(parts); }
    }
    public partial class XBLIGScoreManager<T> where T : XBLIGHighscore, System.IComparable<T>, new()
    {
        public virtual void Update() { }
    }
    public partial class XBLIGDebugScoreSection<T> : Quasar.GameUtils.Sections.ExtraSection where T : XBLIGHighscore, System.IComparable<T>, new() { }
}
namespace Quasar.GameUtils.Template.Controls
{
    public partial class ProHighscores<T> : Quasar.GUI.Controls.InteractiveControl where T : Quasar.GameUtils.XBLIG.Scores.XBLIGHighscore, System.IComparable<T>, new() { }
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
