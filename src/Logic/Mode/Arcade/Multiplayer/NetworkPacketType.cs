/*
 * Network packet kinds for arcade multiplayer, valued from 0 in the declared order.
 */
namespace FiringRange2.Logic.Mode.Arcade.Multiplayer
{
    public enum NetworkPacketType
    {
        StageStart,
        StageLoaded,
        StageFinished,
        PlayerData,
        ScoreUpdate,
        PlayerEndedRound,
    } 
}
