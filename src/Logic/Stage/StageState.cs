/*
 * Enum of stage states, Created through Paused, valued 0 to 5.
 */
using FiringRange2.Logic.Mode.Arcade;

namespace FiringRange2.Logic.Stage
{
    public enum StageState
    {
        Created,
        Playing,
        RoundStarting,
        RoundEnded,
        Finished,
        Paused,
    }
}
