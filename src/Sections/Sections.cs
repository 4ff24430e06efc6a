namespace FiringRange2.Sections
{
    /// <summary>
    /// Section ids the menu sections use by name.
    /// </summary>
    static class Sections
    {
        public const int MainMenu = 0;
        public const int Settings = ExtendedGameState.Settings;
        public const int Graphics = ExtendedGameState.Graphics;
        public const int HighScores = ExtendedGameState.HighScores;
        public const int Multiplayer = ExtendedGameState.MultiplayerType;
    }
}
