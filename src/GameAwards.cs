/*
 * Holds one lowercase string key for each award. Code uses the constant names, while the string
 * values are the keys themselves, so renaming a constant changes nothing outside the source but
 * editing a string changes the key every caller passes on. Most keys are the constant name written
 * in snake case. The exceptions are noted where they appear.
 */
namespace FiringRange2
{
    static class GameAwards
    {
        public const string Headshot = "headshot";
        public const string KnifeMaster = "knife_master";
        public const string Contender = "contender";
        public const string Addict = "addict";
        public const string Pro = "pro";
        public const string Heated = "heated";
        /// <summary>
        /// The key spells newbie as one word, while the constant name splits it into New and Bie.
        /// </summary>
        public const string GreenAsANewBie = "green_as_a_newbie";
        public const string YoungPromise = "young_promise";
        /// <summary>
        /// The key is winstreak with no underscore, unlike the other multiword keys, which all use
        /// snake case.
        /// </summary>
        public const string WinStreak = "winstreak";
        public const string Marksman = "marksman";
        public const string SilentKiller = "silent_killer";
        public const string ShowMeTheMoney = "show_me_the_money";
        public const string GoldFarmer = "gold_farmer";
        public const string Recruit = "recruit";
        public const string Lieutenant = "lieutenant";
        public const string Captain = "captain";
        public const string CarePackage = "care_package";
        public const string Blindfire = "blindfire";
        public const string Quickdraw = "quickdraw";
        public const string Scout = "scout";
        public const string SteadyAim = "steady_aim";
        public const string ComeToDaddy = "come_to_daddy";
        public const string EachBulletCounts = "each_bullet_counts";
        public const string SoClose = "so_close";
        public const string ObsessiveCompulsive = "obsessive_compulsive";
        public const string SweatingBullets = "sweating_bullets";
        public const string ThanksForPlaying = "thanks_for_playing";
        public const string GoodTaste = "good_taste";
        public const string WarBeast = "war_beast";
        public const string Lumberjack = "lumberjack";
        public const string Veteran = "veteran";
    }
}
