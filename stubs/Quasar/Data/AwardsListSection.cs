// Stand-in for the engine's awards list screen: the game's awards, locked or unlocked for the player; B goes back.
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.GUI;
using Quasar.GameUtils.Game;
using Quasar.Language;

namespace Quasar.GameUtils.Awards
{
    public partial class AwardsListSection
    {
        /// <summary>One line per award: "[x]" when unlocked, and the count so far for a locked progress award.</summary>
        public AwardsListSection(PlayerIndex playerIndex, int backId, string templateName)
            : base(18, new Layout("", LanguageExtender.Translate("AWARDS_CAPS"), templateName))
        {
            StringBuilder text = new StringBuilder();
            foreach (AwardDefinition award in AwardManager.Definitions)
            {
                bool unlocked = AwardManager.Instance.IsUnlocked(playerIndex, award.Id);
                if (text.Length > 0)
                    text.Append('\n');
                text.Append(unlocked ? "[x] " : "[ ] ").Append(LanguageManager.Texts[award.TitleKey]);
                if (!unlocked && award.Target > 1)
                    text.Append(" (").Append(AwardManager.Instance.GetProgress(playerIndex, award.Id)).Append('/').Append(award.Target).Append(')');
            }
            AddPlainContent(text.ToString(), () => BaseGame.Instance.NextGameSectionId = backId);
        }
    }
}
