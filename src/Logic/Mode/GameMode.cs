/*
 * Lists the game modes; Arcade is the only member and has value 0.
 */
using Quasar.GameUtils.Scores;
using Quasar.Language;
using FiringRange2.Logic.Mode.Arcade;
using Quasar.GameUtils.Logic.Mode;
using FiringRange2.Logic.Stage;
using FiringRange2.Template.Controls;

namespace FiringRange2.Logic.Mode
{
    enum GameMode
    {
        Arcade,
    }
}
