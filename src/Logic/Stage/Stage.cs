/*
 * Runs one match through a cycle of states: PrepareRound sets RoundStarting, StartRound sets
 * Playing, Pause and Resume switch between Paused and Playing, EndRound sets RoundEnded, and
 * FinishStage sets Finished. Targets live in a pooled list that uses this Stage as their creator.
 * SpawnTarget fetches a Target from that list, while TargetBroken, TargetTimeExceeded, EndRound
 * and RetryRound only queue removals, which RemovePendingEntities applies later. SetPlayer must be
 * called before any round is prepared, because round changes and UpdateElements call the player
 * directly. Gameplay outcomes are not handled here but raised as events for listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Quasar.Global;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Logic.Mode;

namespace FiringRange2.Logic.Stage
{
    /// <summary>
    /// Represents a in-game match (round).
    /// </summary>
    internal class Stage : IStage, IDisposable, ICreator<Target>
    {
        /// <summary>
        /// In Multiplayer mode EndRound does not raise OnRoundEnded, so the caller has to call
        /// InvokeRoundEnded itself.
        /// </summary>
        public enum PlayModes
        {
            Standard,
            Multiplayer
        }

        public delegate void TargetBrokenHandler(Stage stage, Target target, Vector3 hitPoint, int points, bool isBullseye);

        /// <summary>
        /// Advanced only by Update, by a fixed 0.035 seconds per call, so stage time follows the
        /// number of Update calls rather than real time.
        /// </summary>
        private Timer stageTimer = new Timer();
        private PlayModes playMode;
        
        /// <summary>
        /// When set, IsPaused reports true while state stays Playing, so the timer keeps clocking
        /// and UpdateElements keeps running; only Resume clears it.
        /// </summary>
        private bool simulatePause;
        
        private StageState state;
        
        public PlayModes PlayMode
        {
            get { return playMode; }
        }
        
        public bool IsMultiplayer
        {
            get { return playMode == PlayModes.Multiplayer; }
        }
        
        #region Stage events
        
        public event Action<FiringRange2.Logic.Stage.Stage> OnGameFinished;
        public event Action<FiringRange2.Logic.Stage.Stage> OnRoundPrepared;
        public event Action<FiringRange2.Logic.Stage.Stage> OnRoundEnded;
        public event Action<FiringRange2.Logic.Stage.Stage> OnShotMissed;
        public event Action<FiringRange2.Logic.Stage.Stage, Target> OnTargetTimeExceeded;
        public event Action<FiringRange2.Logic.Stage.Stage, Target> OnTargetSpawn;
        public event Action<FiringRange2.Logic.Stage.Stage, Target> OnTargetRemoved;
        public event Action<FiringRange2.Logic.Stage.Stage, Target, bool> OnTargetHit;
        public event Action<FiringRange2.Logic.Stage.Stage, Target, int, int> OnTargetScore;
        public event TargetBrokenHandler OnTargetBroken;
        
        #endregion

        /// <summary>
        /// Started with room for 20 targets; new Target instances come from Create below, since
        /// this Stage is passed as the list's creator.
        /// </summary>
        private LazyPooledReusableEntityList<Target> targets;
        private TargetManager targetManager;
        /// <summary>
        /// Gets the targets spawned in the stage.
        /// </summary>
        public LazyPooledReusableEntityList<Target> Targets
        {
            get { return targets; }
        }
        
        /// <summary>
        /// Gets the target manager.
        /// </summary>
        public TargetManager TargetManager
        {
            get { return targetManager; }
        }
        
        private Player player;
        public Player Player
        {
            get { return player; }
        }
        
        /// <summary>
        /// Gets the current state of the scene.
        /// </summary>
        public StageState StageState
        {
            get { return state; }
        }
        
        /// <summary>
        /// Gets if roud scene is ready to be played.
        /// </summary>
        public bool IsInPlayableState
        {
            get { return state == StageState.Playing; }
        }
        
        private FastRandom random = new FastRandom();
        /// <summary>
        /// Gets the random seed object.
        /// </summary>
        public FastRandom Random
        {
            get { return random; }
        }

        /// <summary>
        /// Gets the timer object.
        /// </summary>
        public Timer Timer
        {
            get
            {
                return stageTimer;
            }
        }

        /// <summary>
        /// The player is not created here, so SetPlayer must run before StartGame, NextRound or
        /// RetryRound.
        /// </summary>
        public Stage(PlayModes playMode)
        {
            this.playMode = playMode;
            
            // 20 here is an starting size for the lists. It will grow the needed amount
            // of times/amount to store anything we add to it later.
            targets = new LazyPooledReusableEntityList<Target>(this, 20);
            // Forwards each removal from the pool as OnTargetRemoved, whichever path queued it.
            targets.OnItemRemoved += new Action<Target>(targets_OnItemRemoved);
            
            targetManager = new TargetManager(this);
        }

        public void SetWeapons(List<Weapon.WeaponTypes> weapons)
        {
            targetManager.SetWeapons(weapons);
        }

        public void SetPlayer(Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            player = new Player(this, playerIndex);
        }

        public void SetRandomSeed(int seed)
        {
            random.Reinitialise(seed);
        }

        public void StartGame()
        {
            NextRound();
        }
        
        /// <summary>
        /// The TargetManager advances to its next round first, then PrepareRound resets the player
        /// and raises OnRoundPrepared. Targets do not update until StartRound switches the state to
        /// Playing.
        /// </summary>
        public void NextRound()
        {        
            targetManager.PrepareNextRound();

            PrepareRound();
        }
        
        /// <summary>
        /// All current targets are queued for removal and leave on the next RemovePendingEntities.
        /// The TargetManager then replays the round.
        /// </summary>
        public void RetryRound()
        {
            // Remove next targets.
            targets.RemoveAllLater();
            
            targetManager.RetryRound();

            PrepareRound();
        }
        
        private void PrepareRound()
        {
            player.PrepareRound();
            state = StageState.RoundStarting;
            
            if (OnRoundPrepared != null)
                OnRoundPrepared(this);
        }

        /// <summary>
        /// The timer is reset and resumed before the TargetManager and player start, so they begin
        /// from a zero stage time. Setting Playing last makes the next Update run UpdateElements.
        /// </summary>
        public void StartRound()
        {
            stageTimer.Reset();
            stageTimer.Resume();

            targetManager.StartRound();
            player.StartRound();

            state = StageState.Playing;
        }

        /// <summary>
        /// Removal of the remaining targets is only queued here; the next Update flushes it,
        /// because Update flushes removals in every state.
        /// </summary>
        public void EndRound()
        {
            player.EndRound();
            targets.RemoveAllLater();
            
            state = StageState.RoundEnded;
            
            // In multiplayer the round-end event is held back so that it can be raised later
            // through InvokeRoundEnded.
            if(!IsMultiplayer)
                InvokeRoundEnded();
        }
        
        public void InvokeRoundEnded()
        {
            if (OnRoundEnded != null)
                OnRoundEnded(this);
        }

        /// <summary>
        /// Marks the stage as paused while leaving the stage timer running.
        /// </summary>
        public void SimulatePause()
        {
            // Ignored outside Playing, so a simulated pause cannot start during round transitions.
            if (state != StageState.Playing)
                return;
            
            simulatePause = true;
        }

        /// <summary>
        /// Stops the timer, which Update also stops clocking while Paused. Has no effect unless the
        /// stage is Playing.
        /// </summary>
        public void Pause()
        {
            if (state != StageState.Playing)
                return;
            
            stageTimer.Pause();
            state = StageState.Paused;
        }

        public void Resume()
        {
            // Cleared before the state check, so Resume also ends a simulated pause in which the
            // state never left Playing.
            simulatePause = false;

            if (state != StageState.Paused)
                return;

            stageTimer.Resume();

            state = StageState.Playing;
        }

        public bool IsPaused
        {
            get
            {
                // True for a real pause and for a simulated one, although gameplay keeps updating
                // during a simulated pause.
                return simulatePause || state == StageState.Paused;
            }
        }
        
        public bool IsFinished
        {
            get { return state == StageState.Finished; }
        }

        /// <summary>Round Logic.</summary>
        public void Update()
        {
            // Game timer.
            if(state != StageState.Paused)
                stageTimer.Clock(0.035f);
            
            // Runs in every state, so removals queued by EndRound or RetryRound take effect even
            // though no gameplay updates happen then.
            RemovePendingEntities();
            
            // Only Playing advances gameplay; the other states just let the timer and the pending
            // removals progress.
            switch (StageState)
            {
                case StageState.Playing:
                    UpdateElements();
                    break;
                case StageState.RoundStarting:
                    break;
                case StageState.RoundEnded:
                    break;
                case StageState.Finished:
                    break;
                case StageState.Paused:
                    break;
            }
        }
        
        /// <summary>
        /// Targets remove themselves only through RemoveLater, so the list is never changed during
        /// the foreach. The second flush at the end removes a target broken in this frame within
        /// the same Update call.
        /// </summary>
        private void UpdateElements()
        {
            player.Update();

            // Update spawned targets.
            foreach (Target target in targets)
            {
                target.Update();
            }
            
            targetManager.Update();
            
            RemovePendingEntities();
        }
        
        /// <summary>
        /// The Target may be a recycled instance, so Init must overwrite all of its spawn data
        /// before OnTargetSpawn lets listeners see it.
        /// </summary>
        public void SpawnTarget(Vector3 position, Vector3 speed, TargetManager.TargetTypes type, int lifespan, int slot)
        {
            Target target = targets.FetchAndAdd();

            Target.TargetSpawnParameters parameters = new Target.TargetSpawnParameters();
            parameters.Position = position;
            parameters.Speed = speed;
            parameters.Slot = slot;
            parameters.Type = type;
            parameters.Lifespan = lifespan;
            target.Init(ref parameters);

            if (OnTargetSpawn != null)
                OnTargetSpawn(this, target);
        }
        
        public void TargetHit(Target target, bool knife)
        {
            if (OnTargetHit != null)
                OnTargetHit(this, target, knife);
        }
        
        public void TargetScore(Target target, int baseScore, int multiplier)
        {
            if (OnTargetScore != null)
                OnTargetScore(this, target, baseScore, multiplier);
        }
        
        /// <summary>
        /// The removal is only queued, so the target is still in the list and readable while
        /// OnTargetBroken handlers run.
        /// </summary>
        public void TargetBroken(Target target, Vector3 hitPoint, int score, bool isBullseye)
        {
            targets.RemoveLater(target);
            
            if (OnTargetBroken != null)
                OnTargetBroken(this, target, hitPoint, score, isBullseye);
        }
        
        /// <summary>
        /// The removal is queued as in TargetBroken, and the target stays readable while
        /// OnTargetTimeExceeded handlers run.
        /// </summary>
        public void TargetTimeExceeded(Target target)
        {
            targets.RemoveLater(target);
            
            if (OnTargetTimeExceeded != null)
                OnTargetTimeExceeded(this, target);
        }
        
        private void targets_OnItemRemoved(Target obj)
        {
            if (OnTargetRemoved != null)
                OnTargetRemoved(this, obj);
        }
        
        public void ShotMissed()
        {        
            if (OnShotMissed != null)
                OnShotMissed(this);
        }
        
        private void RemovePendingEntities()
        {
            targets.RemovePending();
        }
        
        #region Metrics
        
        /// <summary>
        /// Translates coordinates from the stage coordinates system to our
        /// world coordinates system.
        /// </summary>
        /// <param name="stagePosition">Position in the stage coordinates system to convert.</param>
        /// <returns>Equivalent vector in the world system.</returns>
        public static Vector3 WorldPosition(Vector3 stagePosition)
        {
            // Copies the components unchanged, so stage and world coordinates are currently the
            // same.
            return new Vector3(
                stagePosition.X,
                stagePosition.Y,
                stagePosition.Z
                );
        }
        
        #endregion

        /// <summary>
        /// Update does nothing in the Finished state, so this ends all gameplay processing before
        /// OnGameFinished is raised.
        /// </summary>
        public void FinishStage()
        {
            state = StageState.Finished;
            
            if (OnGameFinished != null)
                OnGameFinished(this);
        }
    
        #region IDisposable Members

        /// <summary>
        /// The finalizer runs the same Dispose as an explicit call.
        /// </summary>
        ~Stage()
        {
            Dispose();
        }
        
        /// <summary>
        /// Flushes pending removals, drops the timer reference and marks the stage Finished.
        /// </summary>
        public void Dispose()
        {
            RemovePendingEntities();
            stageTimer = null;
            state = StageState.Finished;
        }
            
        #endregion
    
        #region ICreator<Target> Members

        /// <summary>
        /// Called by the pooled target list whenever it needs a new Target.
        /// </summary>
        public Target Create()
        {
            return new Target(this);
        }

        #endregion
    }
}
