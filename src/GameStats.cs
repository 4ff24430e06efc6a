/*
 * Holds the lowercase string keys for gameplay statistics. They fall into groups: time and round
 * counts, then shots, misses and reloads, then target and combo counts, then accuracy. Each of
 * shots, misses, reloads and accuracy has a key per weapon for pistol, SMG, assault rifle and
 * sniper. Shots, misses and reloads also have a total. Editing a string changes the key every
 * caller passes on.
 */
namespace FiringRange2
{
    static class GameStats
    {
        public const string PlayTime = "play_time";

        public const string PlayedRounds = "played_rounds";

        public const string WonRounds = "won_rounds";

        public const string MaxRound = "max_round";

        public const string FailedRounds = "failed_rounds";

        /// <summary>
        /// A total key followed by one key for each of the four weapons; the misses and reloads
        /// groups repeat this layout.
        /// </summary>
        public const string TotalShots = "total_shots";

        public const string PistolShots = "pistol_shots";

        public const string SMGShots = "smg_shots";

        /// <summary>
        /// Assault rifle is written as the single token assaultrifle in this key and in the misses,
        /// reloads and accuracy keys.
        /// </summary>
        public const string AssaultRifleShots = "assaultrifle_shots";

        public const string SniperShots = "sniper_shots";

        public const string TotalMisses = "total_misses";

        public const string PistolMisses = "pistol_misses";

        public const string SMGMisses = "smg_misses";

        public const string AssaultRifleMisses = "assaultrifle_misses";

        public const string SniperMisses = "sniper_misses";

        public const string TotalReloads = "total_reloads";

        public const string PistolReloads = "pistol_reloads";

        public const string SMGReloads = "smg_reloads";

        public const string AssaultRifleReloads = "assaultrifle_reloads";

        public const string SniperReloads = "sniper_reloads";

        public const string TargetsHit = "targets_hit";

        public const string TargetsMissed = "targets_missed";

        public const string BullseyeHits = "bullseye_hits";

        public const string MaxCombo = "max_combo";

        /// <summary>
        /// Overall accuracy and bullseye accuracy come first, followed by one accuracy key for each
        /// weapon.
        /// </summary>
        public const string Accuracy = "accuracy";

        public const string BullseyeAccuracy = "bullseye_accuracy";

        public const string PistolAccuracy = "pistol_accuracy";

        public const string AssaultRifleAccuracy = "assaultrifle_accuracy";

        public const string SMGAccuracy = "smg_accuracy";

        public const string SniperAccuracy = "sniper_accuracy";
    }
}
