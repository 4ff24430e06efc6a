using Quasar.GameUtils.Achievements;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Logic.Weapons;
using Quasar.Language;
using FiringRange2.Logic.Mode.Arcade;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Logic.Results;
using FiringRange2.Logic.Stage;
using FiringRange2.Template.Controls;

namespace FiringRange2.Logic.Mode
{
    /// <summary>
    /// Only Arcade exists for now.
    /// </summary>
    enum GameMode
    {
        Arcade,
    }
}
