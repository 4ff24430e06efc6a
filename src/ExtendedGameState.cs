/*
 * Integer identifiers for game sections, running from 10 to 31. StageSection passes Playing to its
 * base constructor and MultiplayerJoinGameSection passes MultiplayerJoinInvited, so these values
 * act as section ids. SinglePlayer jumps to 29, so no constant here holds 28.
 */
using FiringRange2.Scenes;
using Quasar;
using Quasar.GameUtils.Game;

namespace FiringRange2
{
    static class ExtendedGameState
    {
        public const int Playing = 10;
        /// <summary>
        /// StageSection.Finish sets NextGameSectionId to the literal 11, which is this value, for
        /// retry and for a single-player next level.
        /// </summary>
        public const int Loading = 11;
        public const int Settings = 12;
        public const int Extras = 13;
        public const int HowToPlay = 14;
        public const int OtherGames = 15;
        public const int HighScores = 16;
        public const int Credits = 17;
        public const int Awards = 18;
        public const int Graphics = 19;
        public const int GraphicsSettings = 20;
        public const int Shop = 21;
        public const int MultiplayerType = 22;
        public const int MultiplayerMode = 23;
        public const int MultiplayerQuickJoin = 24;
        public const int MultiplayerLobby = 25;
        public const int MultiplayerHost = 26;
        public const int MultiplayerFind = 27;
        /// <summary>
        /// No constant in this class takes 28, so this one and those after it are one higher than a
        /// plain count would give.
        /// </summary>
        public const int SinglePlayer = 29;
        public const int HighScoresSelect = 30;
        public const int MultiplayerJoinInvited = 31;
    }
}
