/*
 * Runs the spawning and scoring of one round on a Stage. The constructor hooks the stage's hit,
 * miss and timeout events, and Update spawns targets each frame. Call SetWeapons first, then
 * PrepareNextRound or RetryRound, then StartRound, then Update each frame; EndRound runs once the
 * round's duration has passed. A fractional heat level, plus the round number, feeds
 * UpdateHeatLevels, which sets the shared RoundConfiguration and the weight lists for type,
 * distance and behavior. Heat rises with hits and falls on timeouts in single player, and climbs
 * with time in multiplayer.
 */
using System;
using System.Collections.Generic;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Scenes;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Global;

namespace FiringRange2.Logic.Stage
{
	class TargetManager
	{
		public const int NETWORK_UPDATE_INTERVAL = 100;

		public enum TargetTypes
		{
			Standard,
			Small,
			EnemySoldier,
			Knife,
			Pistol,
			Hard
		}

		public enum TargetBehavior
		{
			Stopped,
			Approaching,
			Distancing,
			SideMovement
		}

		public enum TargetDistance
		{
			Near,
			Medium,
			Far,
			VeryFar
		}

		/// <summary>
		/// UpdateHeatLevels rewrites this one instance in place, so anyone holding
		/// CurrentTargetConfiguration sees the new values; its lifespan and interval use the stage
		/// timer's units.
		/// </summary>
		public class RoundConfiguration
		{
			int targetLifespan;
			public int TargetLifespan { get { return targetLifespan; } }

			int targetCount;
			public int TargetCount { get { return targetCount; } }

			int targetInterval;
			public int TargetInterval { get { return targetInterval; } }

			public void UpdateValues(int targetLifespan, int targetCount, int targetInterval)
			{
				this.targetLifespan = targetLifespan;
				this.targetCount = targetCount;
				this.targetInterval = targetInterval;
			}
		}

		private const int MAX_SIMULTANEOUS_TARGETS = 10;

		long lastNetworkUpdate; //Interval used for network updates in multiplayer games...
		int maxCombo = 1;
		Stage stage;

		RoundConfiguration currentTargetConfiguration = new RoundConfiguration();

		/// <summary>
		/// Free slot indices: SpawnTarget pops one for each target, and a hit or a timeout pushes
		/// that target's slot back; the slot sets the target's extra depth.
		/// </summary>
		Stack<int> slots = new Stack<int>(MAX_SIMULTANEOUS_TARGETS);
		/// <summary>
		/// Times at which targets were broken or timed out; in single player each spawn uses up the
		/// oldest entry, so a replacement waits TargetInterval after that removal.
		/// </summary>
		Queue<long> removedTargets = new Queue<long>(MAX_SIMULTANEOUS_TARGETS);

		/// <summary>
		/// Last spawn time for each index, used only in multiplayer; UpdateHeatLevels only ever
		/// grows it to at least TargetCount entries.
		/// </summary>
		List<long> targetSpawnTimes = new List<long>();

		List<Weapon.WeaponTypes> weapons = new List<Weapon.WeaponTypes>();

		public TargetManager(Stage stage)
		{
			this.stage = stage;

			stage.OnTargetBroken += OnTargetBroken;
			stage.OnShotMissed += OnShotMissed;
			stage.OnTargetTimeExceeded += stage_OnTargetTimeExceeded;
		}

		/// <summary>
		/// Appends rather than replaces, so the order given sets the weapon cycle; PrepareRound
		/// divides by the count, so at least one weapon must be set first.
		/// </summary>
		public void SetWeapons(List<Weapon.WeaponTypes> weapons)
		{
			for (int i=0; i<weapons.Count; ++i)
			{
				this.weapons.Add(weapons[i]);
			}

		}


		#region Getters and Setters

		/// <summary>
		/// Raised with true the first time the round score crosses RoundTargetScore after
		/// PrepareRound, and with false on any later crossing in that round.
		/// </summary>
		public event Action<bool> OnScoreGoalAchieved;

		int currentRound;
		public int CurrentRound { get { return currentRound; } }

		float heatLevel;
		public float HeatLevel { get { return heatLevel; } }

		/// <summary>
		/// Whole part of heat plus the round number, e.g. heat 2.7 in round 1 gives 3; every spawn
		/// weight and the combo are driven by it.
		/// </summary>
		public int EffectiveHeatLevel { get { return (int)heatLevel + currentRound; } }

		int roundScore;
		public int RoundScore { get { return roundScore; } }

		bool roundPassed;
		public bool RoundPassed { get { return roundPassed; } }

		long roundStartTime;
		public long RoundStartTime { get { return roundStartTime; } }

		//Target Space SPawning...
		long lastTargetSpawn;
		long lastKnifeSpawn;

		//Stats...
		int targetsMissed;
		public int TargetsMissed { get { return targetsMissed; } }

		int targetsHit;
		public int TargetsHit { get { return targetsHit; } }

		public int MaxCombo { get { return maxCombo; } }

		int bullseyeHits;
		public int BullseyeHits { get { return bullseyeHits; } }

		int shotsFired;
		public int ShotsFired { get { return shotsFired; } }

		int shotsMissed;
		public int ShotsMissed { get { return shotsMissed; } }

		int roundDuration;
		public int RoundTimeleft { get { return Math.Max(0, (int)(roundDuration - stage.Timer.TimeSince(roundStartTime) )); } }

		int roundTargetScore;
		public int RoundTargetScore { get { return roundTargetScore; } }

		Weapon.WeaponTypes weaponType;
		public Weapon.WeaponTypes WeaponType { get { return weaponType; } }

		public RoundConfiguration CurrentTargetConfiguration { get { return currentTargetConfiguration; } }

		#endregion

		bool firstTimeGoalAchieved = true;
		public void PrepareNextRound()
		{
			if (roundPassed)
			{
				++currentRound;
			}
			PrepareRound();
		}

		public void RetryRound()
		{
			PrepareRound();
		}

		private void PrepareRound()
		{
			// Multiplayer rounds last twice as long; the score goal rises by 25000 per round, e.g.
			// round 2 needs 60000.
			roundDuration = stage.IsMultiplayer ? 120 * 1000 : 60 * 1000;
			roundTargetScore = 10000 + (currentRound * 25000);

			// Weapons cycle by round index, e.g. with three weapons round 4 uses weapons[1].
			weaponType = weapons[currentRound % weapons.Count];

			roundScore = 0;
			targetsMissed = 0;
			shotsMissed = 0;
			shotsFired = 0;
			maxCombo = 1;
			bullseyeHits = 0;
			targetsHit = 0;

			firstTimeGoalAchieved = true;
			heatLevel = 0f;
			// weaponType is assigned above first because UpdateHeatLevels tunes count and interval
			// by weapon.
			UpdateHeatLevels();

		}

		public void StartRound()
		{
			slots.Clear();
			removedTargets.Clear();

			for (int i = MAX_SIMULTANEOUS_TARGETS; i >= 0; --i)
			{
				slots.Push(i);
			}

			roundStartTime = stage.Timer.TotalTime;
			lastTargetSpawn = stage.Timer.TotalTime;
			lastKnifeSpawn = stage.Timer.TotalTime;

		}

		private void EndRound()
		{
			// Only single player decides pass or fail here; in multiplayer roundPassed keeps its
			// previous value and the round end is sent over the network.
			if (!stage.IsMultiplayer)
			{
				roundPassed = roundScore >= roundTargetScore;
			}
			else
			{
				var gameData = GameManager.PersistentData as ArcadePersistentGameData;
				gameData.Multiplayer.SendRoundEnded(this);
			}

			stage.EndRound();
		}

		private void UpdateHeatLevels()
		{
			// Base values before heat: targets live 4000 and spawn every 1250, or every 3000 in
			// multiplayer.
			int lifeSpan = 4000;
			int spawnInterval = 1250;

			if (stage.IsMultiplayer)
			{
				spawnInterval = 3000;
			}

			int effectiveLevel = (int)(heatLevel + currentRound);

			// Lifespan shrinks 5% per effective level, e.g. level 3 gives 4000 × 0.857 ≈ 3429.
			lifeSpan = (int)((double)lifeSpan * Math.Pow(0.95f, (double)effectiveLevel));
            //Add 1 to this so the target count is never zero by default
			int targetCount = 1;

            //This would make a max target count of 25 at 120 heat. 
			targetCount += effectiveLevel / 5;

			// Weapon changes stack on the heat values, e.g. an SMG at level 3 gets a count of 3
			// and an interval of 1250 × 1.75 = 2187.
			if (weaponType == Weapon.WeaponTypes.SMG)
			{
				targetCount += 2;
				spawnInterval = (int)(spawnInterval * 1.75f);
			}

			if (weaponType == Weapon.WeaponTypes.SniperRifle)
			{
				targetCount += 1;
				lifeSpan = (int)(lifeSpan * 2.25f);
				spawnInterval = (int)(spawnInterval * 1.3f);
			}

			if (weaponType == Weapon.WeaponTypes.AssaultRifle)
			{
				targetCount += 1;
				spawnInterval = (int)(spawnInterval * 1.35f);
			}

			currentTargetConfiguration.UpdateValues(lifeSpan, targetCount, spawnInterval);

			// Pads the list with entries one interval before time zero; entries are only added, so
			// Update can index up to TargetCount - 1.
			if (stage.IsMultiplayer)
			{
				while (targetSpawnTimes.Count < targetCount)
				{
					targetSpawnTimes.Add(-spawnInterval);
				}

			}

		}

		public void Update()
		{
			long timeSinceRoundStart = stage.Timer.TimeSince(roundStartTime);

			if (!stage.IsMultiplayer)
			{
				// Single player refills on demand: a spawn needs fewer than TargetCount live
				// targets, TargetInterval since the oldest removal, and 500 since the last spawn.
				if (stage.Targets.EffectiveCount < currentTargetConfiguration.TargetCount)
				{
					long lastTargetRemoved = 0;

					if (removedTargets.Count > 0)
					{
						lastTargetRemoved = removedTargets.Peek();
					}

					if (stage.Timer.TimeSince(lastTargetRemoved) >= currentTargetConfiguration.TargetInterval &&
						stage.Timer.TimeSince(lastTargetSpawn) >= 500)
					{
						if (removedTargets.Count > 0)
						{
							removedTargets.Dequeue();
						}

						//Determine a set of options based on the current round, heat level, and other values...
						var nextType = GetNextTargetType();
						// Distance depends on the chosen type and the weapon, and behavior depends
						// on both, so these picks must run in this order.
						var targetDistance = GetTargetDistance(nextType);
						var behavior = GetTargetBehavior(nextType, targetDistance);

						SpawnTarget(nextType, behavior, targetDistance);
					}
				}
			}
			else
			{
				//If we are in multiplayer, we need to act slightly differently. In multiplayer, each
				//round has a specific set of targets to act as, instead of being repeat on-demand...
				removedTargets.Clear();
				// Each index respawns when its own spawn time is TargetInterval old; SpawnTarget
				// resets lastTargetSpawn, so the shared 500 gap lets at most one index spawn per
				// Update.
				for (int i=0; i<currentTargetConfiguration.TargetCount; ++i)
				{
					if (stage.Timer.TimeSince(targetSpawnTimes[i]) >= currentTargetConfiguration.TargetInterval && 
						stage.Timer.TimeSince(lastTargetSpawn) >= 500)
					{

						//Determine a set of options based on the current round, heat level, and other values...
						var nextType = GetNextTargetType();
						var targetDistance = GetTargetDistance(nextType);
						var behavior = GetTargetBehavior(nextType, targetDistance);

						SpawnTarget(nextType, behavior, targetDistance);

						targetSpawnTimes[i] = stage.Timer.TotalTime;
					}
				}

				var data = (GameManager.PersistentData as ArcadePersistentGameData);

				//Set delegate score
				data.Multiplayer.SetLocalScore(this);

				// The local score is set every frame but sent at most once per
				// NETWORK_UPDATE_INTERVAL, measured on the default timer.
				if (Timer.DefaultTimer.TimeSince(lastNetworkUpdate) >= NETWORK_UPDATE_INTERVAL)
				{
					lastNetworkUpdate = Timer.DefaultTimer.TotalTime;
					data.Multiplayer.SendScoreUpdate(this);
				}

				float dt = stage.Timer.LastIntervalSeconds;
				// Multiplayer heat climbs with time at 1/12 per second, one whole level every 12
				// seconds.
				IncHeat(dt * (1f / 12f));
			}

			if (stage.Timer.TimeSince(roundStartTime) >= roundDuration)
			{
				EndRound();
			}

		}

		List<KeyValuePair<float, TargetTypes>> typeList = new List<KeyValuePair<float, TargetTypes>>();
		private TargetTypes GetNextTargetType()
		{
			//Compute probabilities for next target type... they are based on heat...
			//The probability increases by the heat level...
			typeList.Clear();

			// Standard always weighs 1.25; the rest stay zero until heat passes their threshold,
			// e.g. level 6 gives Small 0.4, Pistol 0.12, Knife 0.04, Hard 0.15, EnemySoldier 0.4.
			typeList.Add(new KeyValuePair<float, TargetTypes>(1.25f, TargetTypes.Standard));
			typeList.Add(new KeyValuePair<float, TargetTypes>(Math.Max(0, (EffectiveHeatLevel - 2)) * 0.1f, TargetTypes.Small));
                
			if (weaponType != Weapon.WeaponTypes.Pistol)
			{
				typeList.Add(new KeyValuePair<float, TargetTypes>(Math.Max(0, (EffectiveHeatLevel - 3)) * 0.04f, TargetTypes.Pistol));
			}
				
			// Knife targets are left out entirely for 5000 after the last knife spawn.
			if (stage.Timer.TimeSince(lastKnifeSpawn) > 5000)
			{
				typeList.Add(new KeyValuePair<float, TargetTypes>(Math.Max(0, (EffectiveHeatLevel - 5)) * 0.04f, TargetTypes.Knife));
			}

			// Hard targets get less than half the weight when the weapon is a sniper rifle or a
			// pistol.
			if (weaponType != Weapon.WeaponTypes.SniperRifle && weaponType != Weapon.WeaponTypes.Pistol)
			{
				typeList.Add(new KeyValuePair<float, TargetTypes>(Math.Max(0, (EffectiveHeatLevel - 4)) * 0.075f, TargetTypes.Hard));
			}
			else
			{
				typeList.Add(new KeyValuePair<float, TargetTypes>(Math.Max(0, (EffectiveHeatLevel - 4)) * 0.035f, TargetTypes.Hard));
			}

			typeList.Add(new KeyValuePair<float, TargetTypes>(Math.Max(0, (EffectiveHeatLevel - 1)) * 0.08f, TargetTypes.EnemySoldier));

			//Randomly determine target...
			return (TargetTypes)stage.Random.RandomSelect(typeList);
		}

		List<KeyValuePair<float, TargetBehavior>> behaviorList = new List<KeyValuePair<float, TargetBehavior>>();
		private TargetBehavior GetTargetBehavior(TargetTypes targetType, TargetDistance targetDistance)
		{
			switch (targetType)
			{
				case TargetTypes.EnemySoldier:
					return TargetBehavior.Stopped;
				case TargetTypes.Knife:
					return TargetBehavior.Stopped;
				default:
					break;
			}
			
			behaviorList.Clear();

			behaviorList.Add(new KeyValuePair<float, TargetBehavior>(1.0f, TargetBehavior.Stopped));
			// Each moving behavior unlocks a level later: SideMovement above level 1, Approaching
			// above 2, Distancing above 3, each gaining 0.15 per level.
			behaviorList.Add(new KeyValuePair<float, TargetBehavior>(Math.Max(0f, (EffectiveHeatLevel - 1) * 0.15f), TargetBehavior.SideMovement));

			//Only if the target isnt near...
			if (targetDistance != TargetDistance.Near)
			{
				behaviorList.Add(new KeyValuePair<float, TargetBehavior>(Math.Max(0f, (EffectiveHeatLevel - 2) * 0.15f), TargetBehavior.Approaching));
			}

			//Only if the target isn't very far...
			if (targetDistance != TargetDistance.VeryFar)
			{
				behaviorList.Add(new KeyValuePair<float, TargetBehavior>(Math.Max(0f, (EffectiveHeatLevel - 3) * 0.15f), TargetBehavior.Distancing));
			}

			return (TargetBehavior)stage.Random.RandomSelect(behaviorList);
		}

		List<KeyValuePair<float, TargetDistance>> targetDistances = new List<KeyValuePair<float, TargetDistance>>();
		private TargetDistance GetTargetDistance(TargetTypes targetType)
		{
			targetDistances.Clear();

			// Knife returns Near with no random pick; sniper rifles see only Far and VeryFar, SMGs
			// and pistols only Near and Medium, assault rifles all four.
			switch (targetType)
			{
				case TargetTypes.Standard:
				case TargetTypes.Small:
				case TargetTypes.EnemySoldier:
				case TargetTypes.Hard:
					switch (weaponType)
					{
						case Weapon.WeaponTypes.SniperRifle:
							// Higher heat shifts weight toward VeryFar, e.g. level 4 gives Far 1.1
							// and VeryFar 1.7.
							targetDistances.Add(new KeyValuePair<float, TargetDistance>(0.7f + 0.1f * EffectiveHeatLevel, TargetDistance.Far));
							targetDistances.Add(new KeyValuePair<float, TargetDistance>(0.7f + 0.25f * EffectiveHeatLevel, TargetDistance.VeryFar));
							break;
						case Weapon.WeaponTypes.AssaultRifle:
							targetDistances.Add(new KeyValuePair<float, TargetDistance>(0.35f, TargetDistance.Near));
							targetDistances.Add(new KeyValuePair<float, TargetDistance>(0.5f, TargetDistance.Medium));
							targetDistances.Add(new KeyValuePair<float, TargetDistance>(0.7f + 0.1f * EffectiveHeatLevel, TargetDistance.Far));
							targetDistances.Add(new KeyValuePair<float, TargetDistance>(0.3f + 0.15f * EffectiveHeatLevel, TargetDistance.VeryFar));
							break;
						case Weapon.WeaponTypes.SMG:
							targetDistances.Add(new KeyValuePair<float, TargetDistance>(0.6f, TargetDistance.Near));
							targetDistances.Add(new KeyValuePair<float, TargetDistance>(0.6f + 0.25f * EffectiveHeatLevel, TargetDistance.Medium));
							break;
						case Weapon.WeaponTypes.Pistol:
							targetDistances.Add(new KeyValuePair<float, TargetDistance>(0.5f, TargetDistance.Near));
							targetDistances.Add(new KeyValuePair<float, TargetDistance>(0.35f + 0.25f * EffectiveHeatLevel, TargetDistance.Medium));
							break;
					}
					break;
				case TargetTypes.Pistol:
					targetDistances.Add(new KeyValuePair<float, TargetDistance>(0.5f, TargetDistance.Near));
					targetDistances.Add(new KeyValuePair<float, TargetDistance>(0.35f + 0.25f * EffectiveHeatLevel, TargetDistance.Medium));
					break;

				case TargetTypes.Knife:
					return TargetDistance.Near;
					
			}

			return (TargetDistance)stage.Random.RandomSelect(targetDistances);
		}

		private void SpawnTarget(TargetTypes targetType, TargetBehavior behavior, TargetDistance targetDistance)
		{
			Vector3 position = Vector3.Zero;

			//Compute targets position relative to the content area...
			float radius = GameGlobals.TargetRadius(targetType);
			Vector3 velocity = Vector3.Zero;

			if (targetType == TargetTypes.Knife)
			{
				position.Y = 0;
			}
			else if (targetType == TargetTypes.EnemySoldier)
			{
				position.Y = 0;
			}
			else
			{
				// Knife and EnemySoldier targets stand at height 0; the others float with their
				// whole radius inside the 0.2 to 2.6 band.
				position.Y = stage.Random.NextFloat(0.2f + radius, 2.6f - radius);
			}

			float zValue = 0f;

			if (targetType == TargetTypes.Knife)
			{
				zValue = -1.25f;
			}
			else
			{
				switch (targetDistance)
				{
					case TargetDistance.Near:
						zValue = -6f;
						break;
					case TargetDistance.Medium:
						zValue = -16f;
						break;
					case TargetDistance.Far:
						zValue = -26f;
						break;
					case TargetDistance.VeryFar:
						zValue = -36f;
						break;
				}
			}

			int slot = 0;
			if (slots.Count > 0)
			{
				slot = slots.Pop();
			}

			if (targetType != TargetTypes.Knife)
			{
				// Slot 0 is used when none is free; the slot pushes depth back so targets at the
				// same distance sit apart, e.g. Medium in slot 4 gives -16.6.
				zValue -= 0.15f * (float)slot;
			}
			position.Z = zValue;

			float autoXMovement = 0;
			int targetLifespan = currentTargetConfiguration.TargetLifespan;
			// The heat-based lifespan is scaled per type here, and the velocities below come from
			// this scaled value.
			targetLifespan = (int)((float)targetLifespan * GameGlobals.LifespanFactor(targetType));

			//Compute velocity to apply by default if the behavior allows it
			if (targetType != TargetTypes.Knife)
			{
				autoXMovement = stage.Random.NextFloat(-5f + radius, 5 - radius);
			}

			switch (behavior)
			{
				// Speed is 7.5 divided by the lifespan in seconds, e.g. a 3000 lifespan gives 2.5
				// per second.
				case TargetBehavior.Approaching:
					//We compute the velocity as though it was going to reach the end of the range from its starting position over its lifetime.

					velocity.Z = (7.5f / ((float)targetLifespan * 0.001f));
					break;
				case TargetBehavior.Distancing:
					//We compute the velocity as though it was going to reach the end of the range from its starting position over its lifetime.
					velocity.Z = -(7.5f / ((float)targetLifespan * 0.001f));
					break;
				// The direction is opposite to the start X; speed is a random 25% to 100% of 5 per
				// lifespan second, e.g. 4000 and 0.5 give 0.625.
				case TargetBehavior.SideMovement:
					//Sideways targets move towards the opposite side of the range from where they start.
					bool randomX = stage.Random.NextBool();

					velocity.X = (autoXMovement > 0 ? -1 : 1) * (stage.Random.NextFloat(0.25f, 1f) * 5f / ((float)targetLifespan * 0.001f));
						
					break;
				default:
					break;
			}

			position.X = autoXMovement;

			if (targetType == TargetTypes.Knife)
			{ 
				lastKnifeSpawn = stage.Timer.TotalTime;
			}

			stage.SpawnTarget(position, velocity, targetType, targetLifespan, slot);
			lastTargetSpawn = stage.Timer.TotalTime;
		}

		private void OnTargetBroken(Stage stage, Target target, Vector3 hitPoint, int score, bool isBullsEye)
		{
			++targetsHit;
			++shotsFired;

			int comboCount = 1;
			if (isBullsEye)
			{
				++bullseyeHits;
			}
			// Combo is 1 plus effective heat plus 1 for a bullseye, e.g. heat 2.7 in round 1 with
			// a bullseye gives 5; it is set before this hit's heat gain.
			comboCount = 1 + EffectiveHeatLevel + (isBullsEye ? 1 : 0);
			maxCombo = Math.Max(maxCombo, comboCount);

			if (!stage.IsMultiplayer)
			{
				// Single player heat rises by score / 2000, e.g. a 1000-point hit adds 0.5.
				IncHeat(0.5f * (float)score * 0.001f);

			}
			AddScore(target, score, comboCount);
		}

		private void IncHeat(float addScore)
		{
			// Heat never drops below 0, and the configuration is recomputed only when the whole
			// level changes, e.g. 2.8 + 0.5 = 3.3 does.
			int prevLevel = (int)heatLevel;
			heatLevel = Math.Max(0f, heatLevel + addScore);

			if ((int)heatLevel != prevLevel)
			{
				UpdateHeatLevels();
			}
		}

		private void AddScore(Target target, int score, int comboMultiplier)
		{
			// The stage gets the raw score and the multiplier; the round total adds their product.
			stage.TargetScore(target, score, comboMultiplier);

			score *= comboMultiplier;

			int oldScore = roundScore;
			roundScore += score;

			if (oldScore < roundTargetScore && roundScore >= roundTargetScore)
			{
				if (OnScoreGoalAchieved != null)
				{
					OnScoreGoalAchieved(firstTimeGoalAchieved);
				}

				firstTimeGoalAchieved = false;
			}

			slots.Push(target.Slot);
			removedTargets.Enqueue(stage.Timer.TotalTime);
		}

		private void OnShotMissed(Stage stage)
		{
			++shotsFired;
			++shotsMissed;
		}

		void stage_OnTargetTimeExceeded(Stage arg1, Target arg2)
		{
			// A timeout frees the slot and queues a removal time like a hit, and in single player
			// costs half a heat level.
			++targetsMissed;
			removedTargets.Enqueue(stage.Timer.TotalTime);

			if (!stage.IsMultiplayer)
			{
				IncHeat(-0.5f);
			}

			slots.Push(arg2.Slot);
		}
	}
}
