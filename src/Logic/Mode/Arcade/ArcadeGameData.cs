/*
 * Runs one player's arcade session over a stage. PrepareNextStage hands weapon and multiplayer
 * settings to the shared StageLoader, and DoLoadStage hooks the loaded stage's events. The event
 * handlers and Update then feed award progress and session counters. When a round ends,
 * stage_OnRoundEnded adds money and stats, checks the round-based awards, resets the per-round
 * zoom flag and raises OnRoundEnded. NextRound and FinishStage each add the current round's score
 * to the running total before the stage advances or closes, and FinishStage also submits a
 * positive single-player total as a high score.
 */
using System;
using Quasar.GameUtils.Logic.Mode;
using FiringRange2.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Microsoft.Xna.Framework.Input;
using FiringRange2.Items.Game;
using Quasar;
using Quasar.Items;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Stats;
using Quasar.Input;
using Microsoft.Xna.Framework.Graphics;
using FiringRange2.Scores;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Logic;
using Quasar.Particles;

namespace FiringRange2.Logic.Mode.Arcade
{
    class ArcadeGameData : BaseGameData<Stage.Stage>
    {
        protected ArcadePersistentGameData persistentData;

        /// <summary>
        /// Raised last in stage_OnRoundEnded, after the round's money, stats and awards are
        /// recorded.
        /// </summary>
        public event Action OnRoundEnded;

        /// <summary>
        /// Running total across rounds. A round's score joins it only when NextRound or FinishStage
        /// adds it.
        /// </summary>
        Quasar.GameUtils.Logic.SingleScoreManager scoreManager;

        /// <summary>
        /// Does not include the round in progress, because RoundScore is added only by NextRound
        /// and FinishStage.
        /// </summary>
        public long Score
        {
            get
            {
                return scoreManager.Score; 
            }
        }

        /// <summary>
        /// Keeps the persistent data for the player index, range and multiplayer settings, and
        /// creates a fresh score manager for each instance.
        /// </summary>
        public ArcadeGameData(ArcadePersistentGameData persistentData)
            : base(persistentData, StageLoader.Instance)
        {
            this.persistentData = persistentData;
            this.scoreManager = new Quasar.GameUtils.Logic.SingleScoreManager();
        }

        /// <summary>
        /// Passes the parameters by setting them on StageLoader.Instance, the same loader given to
        /// the base constructor. It therefore needs to run before that loader builds the next
        /// stage.
        /// </summary>
        public override void PrepareNextStage()
        {            
            StageParameters parameterSet = new StageParameters();
            parameterSet.PlayerIndex = persistentData.Setup.PlayerIndex;
            // Clear removes anything the StageParameters constructor put in the list, so only the
            // weapons added below are used.
            parameterSet.Weapons.Clear();

            // Multiplayer uses a single weapon, the one chosen in the multiplayer settings.
            if (persistentData.IsMultiplayer)
            {
                parameterSet.Weapons.Add(persistentData.Multiplayer.WeaponType);
                parameterSet.IsMultiplayer = true;
            }
            else
            {
                // Short range gives Pistol and SMG, and Long range gives SniperRifle and
                // AssaultRifle. Any other Range value leaves the weapon list empty.
                switch (persistentData.Range)
                { 
                    case ArcadePersistentGameData.Ranges.Short: 
                        parameterSet.Weapons.Add(Weapon.WeaponTypes.Pistol); 
                        parameterSet.Weapons.Add(Weapon.WeaponTypes.SMG);
                        break;
                    case ArcadePersistentGameData.Ranges.Long:
                        parameterSet.Weapons.Add(Weapon.WeaponTypes.SniperRifle);
                        parameterSet.Weapons.Add(Weapon.WeaponTypes.AssaultRifle);
                        break;
                }
                
                parameterSet.IsMultiplayer = false;
            }           

            StageLoader.Instance.StageParameters = parameterSet;
        }

        /// <summary>
        /// Attaches these handlers to each newly loaded stage. In this class the session counters
        /// totalTargetsMissed, totalMissedShots and holdBreathTargets are only increased from these
        /// handlers.
        /// </summary>
        protected override Quasar.GameUtils.Logic.Mode.IStage DoLoadStage()
        {
            Stage.Stage stage = base.DoLoadStage() as Stage.Stage;
            stage.OnRoundEnded += new Action<Stage.Stage>(stage_OnRoundEnded);
            stage.TargetManager.OnScoreGoalAchieved += new Action<bool>(TargetManager_OnScoreGoalAchieved);
            stage.OnTargetBroken += new Stage.Stage.TargetBrokenHandler(stage_OnTargetBroken);
            stage.OnShotMissed += new Action<Stage.Stage>(stage_OnShotMissed);
            stage.Player.OnWeaponReload += new Action<Weapon>(Player_OnWeaponReload);
            stage.Player.OnWeaponShoot += new Action<Weapon, Vector3>(Player_OnWeaponShoot);
            stage.OnTargetTimeExceeded += new Action<Stage.Stage,Target>(stage_OnTargetTimeExceeded);
            return stage;
        }

        /// <summary>
        /// Adds one war_beast progress step for every shot fired.
        /// </summary>
        void Player_OnWeaponShoot(Weapon arg1, Vector3 arg2)
        {
            AwardManager.Instance.IncAwardProgress(persistentData.Setup.PlayerIndex, "war_beast");
        }

        void Player_OnWeaponReload(Weapon obj)
        {
            AwardManager.Instance.IncAwardProgress(persistentData.Setup.PlayerIndex, "obsessive_compulsive");
        }

        /// <summary>
        /// Counts targets whose time ran out, across every round of the session. Nothing in this
        /// class resets it.
        /// </summary>
        void stage_OnTargetTimeExceeded(Stage.Stage arg1, Target arg2)
        {
            totalTargetsMissed++;
        }

        /// <summary>
        /// Counts missed shots across the whole session, like the expired-target count above.
        /// </summary>
        void stage_OnShotMissed(Stage.Stage obj)
        {
            totalMissedShots++;
        }


        /// <summary>
        /// Every broken target adds lumberjack progress, and a bullseye on an EnemySoldier target
        /// also adds headshot progress.
        /// </summary>
        void stage_OnTargetBroken(Stage.Stage stage, Target target, Vector3 hitPoint, int points, bool isBullseye)
        {
            AwardManager.Instance.IncAwardProgress(persistentData.Setup.PlayerIndex, "lumberjack");

            if (target.TargetType == TargetManager.TargetTypes.EnemySoldier)
            {
                if (isBullseye)
                {
                    AwardManager.Instance.IncAwardProgress(persistentData.Setup.PlayerIndex, "headshot");
                }
            }

            if (target.TargetType == TargetManager.TargetTypes.Knife)
            {
                AwardManager.Instance.IncAwardProgress(persistentData.Setup.PlayerIndex, "knife_master");
            }
            if (target.TargetType == TargetManager.TargetTypes.Pistol)
            {
                // A pistol target broken less than 500 timer units after it spawned unlocks
                // quickdraw.
                if (stage.Timer.TimeSince(target.SpawnTime) < 500)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "quickdraw");
                }
            }
            // steady_aim needs five or more bullseyes in the round with no zoom since the last
            // round ended. hasZoomedRound is cleared in stage_OnRoundEnded.
            if (stage.TargetManager.BullseyeHits >= 5)
            {
                if (!hasZoomedRound)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "steady_aim");
                }
            }

            // holdBreathTargets counts targets broken during one unbroken breath hold, because
            // Update sets it back to 0 on any update where breath is not held. The third such
            // target unlocks scout.
            if (stage.Player.IsHoldingBreath)
            {
                holdBreathTargets++;
                if (holdBreathTargets >= 3)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "scout");
                }
            }
        }

        /// <summary>
        /// Timer time at which the score goal was last reached. The so_close check reads it when a
        /// round ends.
        /// </summary>
        long goalAchievedTime = 0;
        void TargetManager_OnScoreGoalAchieved(bool firstTime)
        {
            goalAchievedTime = Stage.Timer.TotalTime;
        }

        void stage_OnRoundEnded(Stage.Stage obj)
        {
            // Money grows by one for each target hit in this round.
            persistentData.UnlockData.IncMoney(obj.TargetManager.TargetsHit);

            // Play time is the timer time elapsed since this round started.
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "play_time", obj.Timer.TimeSince(obj.TargetManager.RoundStartTime));
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "played_rounds");
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "total_shots", obj.TargetManager.ShotsFired);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "total_misses", obj.TargetManager.ShotsMissed);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "targets_hit", obj.TargetManager.TargetsHit);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "targets_missed", obj.TargetManager.TargetsMissed);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "bullseye_hits", obj.TargetManager.BullseyeHits);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "total_reloads", obj.Player.PrimaryWeapon.Reloads);
            // Reloads of both weapons go into the same total_reloads stat. The secondary weapon is
            // skipped when the player has none.
            if (obj.Player.SecondaryWeapon!=null)
            {
                StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "total_reloads", obj.Player.SecondaryWeapon.Reloads);
            }
            // max_combo is set to this round's best combo, not added to it like the other stats.
            StatsManager.Instance.SetStatProgress(persistentData.Setup.PlayerIndex, "max_combo", obj.TargetManager.MaxCombo);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "accuracy", obj.TargetManager.TargetsHit, obj.TargetManager.ShotsFired);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "bullseye_accuracy", obj.TargetManager.BullseyeHits, obj.TargetManager.ShotsFired);

            // Records per-weapon stats for the primary weapon, and a primary type without a case
            // records none. Misses are shots minus hits, so 40 shots with 31 hits records 9
            // misses.
            switch (obj.Player.PrimaryWeapon.WeaponType)
            {
                case Weapon.WeaponTypes.AssaultRifle:
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "assaultrifle_shots", obj.Player.PrimaryWeapon.Shots);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "assaultrifle_misses", obj.Player.PrimaryWeapon.Shots - obj.Player.PrimaryWeapon.Hits);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "assaultrifle_reloads", obj.Player.PrimaryWeapon.Reloads);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "assaultrifle_accuracy", obj.Player.PrimaryWeapon.Hits, obj.Player.PrimaryWeapon.Shots);
                    break;
                case Weapon.WeaponTypes.Pistol:
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "pistol_shots", obj.Player.PrimaryWeapon.Shots);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "pistol_misses", obj.Player.PrimaryWeapon.Shots - obj.Player.PrimaryWeapon.Hits);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "pistol_reloads", obj.Player.PrimaryWeapon.Reloads);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "pistol_accuracy", obj.Player.PrimaryWeapon.Hits, obj.Player.PrimaryWeapon.Shots);
                    break;
                case Weapon.WeaponTypes.SMG:
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "smg_shots", obj.Player.PrimaryWeapon.Shots);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "smg_misses", obj.Player.PrimaryWeapon.Shots - obj.Player.PrimaryWeapon.Hits);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "smg_reloads", obj.Player.PrimaryWeapon.Reloads);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "smg_accuracy", obj.Player.PrimaryWeapon.Hits, obj.Player.PrimaryWeapon.Shots);
                    break;
                case Weapon.WeaponTypes.SniperRifle:
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "sniper_shots", obj.Player.PrimaryWeapon.Shots);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "sniper_misses", obj.Player.PrimaryWeapon.Shots - obj.Player.PrimaryWeapon.Hits);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "sniper_reloads", obj.Player.PrimaryWeapon.Reloads);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "sniper_accuracy", obj.Player.PrimaryWeapon.Hits, obj.Player.PrimaryWeapon.Shots);
                    break;
            }
            if (obj.Player.SecondaryWeapon != null)
            {
                // Secondary Weapon is always Pistol!
                StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "pistol_shots", obj.Player.SecondaryWeapon.Shots);
                StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "pistol_misses", obj.Player.SecondaryWeapon.Shots - obj.Player.SecondaryWeapon.Hits);
                StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "pistol_reloads", obj.Player.SecondaryWeapon.Reloads);
                StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "pistol_accuracy", obj.Player.SecondaryWeapon.Hits, obj.Player.SecondaryWeapon.Shots);
            }

            // Won and failed round counts and all the round awards below apply only to
            // single-player rounds.
            if (!obj.IsMultiplayer)
            {
                if (obj.TargetManager.RoundPassed)
                {
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "won_rounds");
                    AwardManager.Instance.IncAwardProgress(persistentData.Setup.PlayerIndex, "veteran");

                    // so_close unlocks when the round passes less than 2000 timer units after the
                    // score goal was reached.
                    if (Stage.Timer.TimeSince(goalAchievedTime) < 2000)
                    {
                        AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "so_close");
                    }

                    // totalMissedShots and totalTargetsMissed are session totals. These two awards
                    // therefore need no missed shot, and no expired target, in any round played so
                    // far.
                    if (obj.TargetManager.CurrentRound == 4)
                    {
                        if (totalMissedShots==0)
                        {
                            AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "each_bullet_counts");
                        }
                        if (totalTargetsMissed==0)
                        {
                            AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "come_to_daddy");
                        }
                    }
                    // marksman checks only this round's expired targets, on round 4 or later with
                    // an assault rifle as the primary weapon.
                    if (obj.TargetManager.CurrentRound >= 4 && obj.Player.PrimaryWeapon.WeaponType == Weapon.WeaponTypes.AssaultRifle)
                    {
                        if (obj.TargetManager.TargetsMissed == 0)
                        {
                            AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "marksman");
                        }
                    }
                    // silent_killer needs every target hit in this SMG round to be a bullseye. The
                    // equality also holds when both counts are 0.
                    if (obj.Player.PrimaryWeapon.WeaponType == Weapon.WeaponTypes.SMG)
                    {
                        if (obj.TargetManager.BullseyeHits == obj.TargetManager.TargetsHit)
                        {
                            AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "silent_killer");
                        }
                    }
                    if (obj.TargetManager.CurrentRound == 14)
                    {
                        AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "captain");
                    }
                    if (obj.TargetManager.ShotsFired >= 250)
                    {
                        AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "sweating_bullets");
                    }
                    if (obj.TargetManager.CurrentRound == 9)
                    {
                        AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "lieutenant");
                    }
                    if (obj.TargetManager.CurrentRound == 4)
                    {
                        AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "recruit");
                    }
                    // blindfire reads hasZoomed, which this class sets but never clears. It
                    // therefore needs no zoom at any point in the session so far.
                    if (obj.TargetManager.CurrentRound == 2)
                    {
                        if (!hasZoomed)
                        {
                            AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "blindfire");
                        }
                    }
                }
                else
                {
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, "failed_rounds");
                }
            }

            // Clears the per-round zoom flag that steady_aim reads, while hasZoomed stays set.
            hasZoomedRound = false;

            // Checked for null because invoking an event that has no subscribers throws a
            // NullReferenceException.
            if (OnRoundEnded!=null)
            {
                OnRoundEnded();
            }
        }

        /// <summary>
        /// Adds the finished round's RoundScore before Stage.NextRound is called, so the total gets
        /// the score of the round just played.
        /// </summary>
        public void NextRound()
        {
            scoreManager.AddScore(Stage.TargetManager.RoundScore);
            Stage.NextRound();

            // Reads CurrentRound after the stage has advanced and stores that value plus one.
            StatsManager.Instance.SetStatProgress(persistentData.Setup.PlayerIndex, "max_round", Stage.TargetManager.CurrentRound+1);
        }

        /// <summary>
        /// Unlike NextRound, this adds nothing to the running total.
        /// </summary>
        public void RetryRound()
        {
            Stage.RetryRound();
        }

        /// <summary>
        /// These flags and counters are fed by Update and the stage handlers. hasZoomedRound is
        /// cleared at round end and holdBreathTargets whenever breath is not held, while the others
        /// are not reset in this class.
        /// </summary>
        bool hasZoomed = false;
        bool hasZoomedRound = false;
        int totalTargetsMissed = 0;
        int holdBreathTargets = 0;
        int totalMissedShots = 0;

        /// <summary>
        /// Runs after base.Update and only watches the stage while its state is Playing.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (Stage != null)
            {
                switch (Stage.StageState)
                {
                    case StageState.Playing:

                        if (!Stage.IsMultiplayer)
                        {
                            // heated unlocks when the effective heat level reaches 8 or more
                            // during round 0 of a single-player game.
                            if (Stage.TargetManager.CurrentRound == 0 && Stage.TargetManager.EffectiveHeatLevel >= 8)
                            {
                                AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, "heated");
                            }
                        }
                        if (Stage.Player.IsZoomed)
                        {
                            hasZoomed = true;
                            hasZoomedRound = true;
                        }

                        if (!Stage.Player.IsHoldingBreath)
                        {
                            holdBreathTargets = 0;
                        }
                        break;
                }
            }
        }

        protected virtual void LevelPassed()
        {

        }

        protected virtual void LevelFailed()
        {

        }

        /// <summary>
        /// Adds the current round's RoundScore, as NextRound does, because the round being finished
        /// has not been added yet.
        /// </summary>
        public override void FinishStage()
        {            
            scoreManager.AddScore(Stage.TargetManager.RoundScore);

            // Only a total above zero from a single-player game is submitted. The round is given
            // as CurrentRound + 1, and the chosen range picks the score table.
            if (scoreManager.Score > 0)
            {
                if (!persistentData.IsMultiplayer)
                {
                    GameScoreManager.Instance.SetNewScore(persistentData.Setup.PlayerIndex, Stage.TargetManager.CurrentRound + 1, scoreManager.Score, persistentData.Range);
                    GameHighscore score;
                    GameHighscore position;
                    GameScoreManager.Instance.ScoreOrganizer.PositionForScore(persistentData.Range, scoreManager.Score, Quasar.GameUtils.Scores.ScorePeriod.Overall,
                        out score, out position);
                }
            }
            
            // Runs last, so every read of Stage above happens before the base class finishes the
            // stage.
            base.FinishStage();            
        }
    }
}
