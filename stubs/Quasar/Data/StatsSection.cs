// Stand-in for the engine's stats screen: the player's stats, one a line; B goes back.
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.GUI;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Stats;
using Quasar.Language;

namespace Quasar.GameUtils.Sections
{
    public partial class StatsSection
    {
        /// <summary>"Label: value" a line, by key; a ratio stat shows "value/count"; the label is the text of STAT_ + the key upper-cased.</summary>
        public StatsSection(PlayerIndex playerIndex, int backId, string templateName)
            : base(28, new Layout("", LanguageExtender.Translate("STATS_CAPS"), templateName))
        {
            List<KeyValuePair<string, StatProgress>> stats = new List<KeyValuePair<string, StatProgress>>(StatsManager.Instance.GetPlayerProgress(playerIndex).Stats);
            stats.Sort((a, b) => string.CompareOrdinal(a.Key, b.Key));
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, StatProgress> stat in stats)
            {
                if (text.Length > 0)
                    text.Append('\n');
                text.Append(LanguageManager.Texts["STAT_" + stat.Key.ToUpperInvariant()]).Append(": ").Append(stat.Value.Progress);
                if (stat.Value.Count > 0)
                    text.Append('/').Append(stat.Value.Count);
            }
            AddPlainContent(text.Length > 0 ? text.ToString() : "No stats yet.", () => BaseGame.Instance.NextGameSectionId = backId);
        }
    }
}
