/*
 * Holds the game's tuning values in one static class: timings, score values, turn and sensitivity
 * limits, breath speeds, soldier target geometry, placement ranges and distances, and per-type
 * target radius and lifespan multipliers. Every member is a constant, a static read-only value or
 * a pure function of its argument. Callers read them directly, and nothing here keeps state.
 */
using FiringRange2.Items.Game;
using Microsoft.Xna.Framework;
using Quasar.Items;
using Quasar.Global;
using Microsoft.Xna.Framework.Graphics;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Logic.Stage;
using Quasar.Meshes;
using Quasar;
using FiringRange2.Scores;

namespace FiringRange2.Logic
{
    static class GameGlobals
    {
        public const int Trial_MaxRound = 3;

        // Weapons
        public const int WeaponSwitchTime = 250;

        public const int KnifeTime = 350;

        // Battle
        public const int BattleForfeitPoints = 10;

        // Targets
        public const float TargetSlotDistance = 0.15f;

        // Rounds        
        public const int RoundDuration = 60000;

        // Multiplayer
        public const int MultiplayerRoundDuration = 2 * 60 * 1000;
        /// <summary>
        /// MultiplayerRoundDuration is 2 * 60 * 1000 = 120000, so this is 10000 / 120000, about
        /// 0.0833. The 10000f literal keeps this a float division, which integer operands would
        /// truncate to 0.
        /// </summary>
        public const float MultiplayerHeatIncreaseSpeed = 10000f/(float)MultiplayerRoundDuration;

        // Player        
        public const float ApproachDistance = 7.5f;
        public const float MinSensitivity = 0.5f;
        public const float MaxSensitivity = 2.5f;
        /// <summary>
        /// The turn limits are symmetric: X runs from -0.85 to 0.85 and Y from -0.25 to 0.25.
        /// </summary>
        public const float MaxXTurn = 0.85f;
        public const float MinXTurn = -0.85f;
        public const float MaxYTurn = 0.25f;
        public const float MinYTurn = -0.25f;
        public const float Score_ComboFactor = 0.2f;        

        public const float BreathLossSpeed = 0.2f;
        public const float BreathRecoverSpeed = 0.2f;

        public const float MinBreath = 0.5f;
        /// <summary>
        /// A hard target takes three hits. TargetItem shows a different texture for each hit count.
        /// </summary>
        public const int HardTargetHits = 3;

        // SPECIAL SKILLS
        public const float MinPrecisionScoreFactor = 0.2f;
        public const float MinReflexScoreFactor = 0.2f;

        // Targets
        public const int Score_PistolTargetBaseScore = 2000;
        public const int Score_StandardTargetBaseScore = 1000;
        public const int Score_SmallTargetBaseScore = 1500;
        public const int Score_KnifeTargetBaseScore = 1500;
        public const int Score_HardTargetBaseScore = 3000;
        public const int Score_SoldierSmallTargetBaseScore = 2500;
        public const int Score_SoldierBigTargetBaseScore = 1250;
        public const int Score_TargetMissedPenalty = 1000;

        // Worlds
        public static readonly Vector3 PlayerPosition = new Vector3(0, 1.65f, 0);
        /// <summary>
        /// The soldier target is 1.125 wide and 2.0 tall, and the four fields below are fractions
        /// of this size. They must stay declared after it, because static initializers run in
        /// textual order and would otherwise read a zero vector.
        /// </summary>
        public static readonly Vector2 TargetSoldier_Size = new Vector2(1.125f, 2.0f);
        /// <summary>
        /// The big target sits at (-0.039 * 1.125, 2.0 * 0.455), which is (-0.043875, 0.91).
        /// </summary>
        public static readonly Vector2 TargetSoldier_BigTargetPos = new Vector2(-0.039f * TargetSoldier_Size.X, TargetSoldier_Size.Y * 0.455f); 
        /// <summary>
        /// The small target sits at (-0.0625 * 1.125, 2.0 * 0.855), which is (-0.0703125, 1.71),
        /// higher up the soldier than the big target.
        /// </summary>
        public static readonly Vector2 TargetSoldier_SmallTargetPos = new Vector2(-0.0625f * TargetSoldier_Size.X, TargetSoldier_Size.Y * 0.855f);
        /// <summary>
        /// 1.125 * 0.285 = 0.320625. The small radius below is 1.125 * 0.14 = 0.1575.
        /// </summary>
        public static readonly float TargetSoldier_BigRadius = TargetSoldier_Size.X * 0.285f; 
        public static readonly float TargetSoldier_SmallRadius = TargetSoldier_Size.X * 0.14f;

        /// <summary>
        /// Knife targets sit 1.25 along negative Z, XNA's Vector3.Forward direction, from the
        /// player at Z 0, with a Y position of 0.
        /// </summary>
        public const float TargetDistance_Knife = -1.25f;
        public const float TargetYPos_Knife = 0;
        public const float MinTargetYPos = 0.2f;
        public const float MaxTargetYPos = 2.6f;
        public const float MinTargetXPos = -5f;
        public const float MaxTargetXPos = 5f;
        /// <summary>
        /// Small targets get 0.25 by reusing the value of MaxYTurn, and every other type gets 0.5.
        /// </summary>
        public static float TargetRadius(TargetManager.TargetTypes size)
        {
            switch (size)
            {
                case TargetManager.TargetTypes.Small:
                    return MaxYTurn;
                default:
                    return 0.5f;
            }
        }
        /// <summary>
        /// Returns 0.1 whatever type is passed.
        /// </summary>
        public static float BullseyeRadius(TargetManager.TargetTypes size)
        {
            return 0.1f;
        }
        /// <summary>
        /// The other target distances are also negative Z values, spaced 10 apart from 6 to 36.
        /// </summary>
        public const float TargetDistance_VeryFar = -36f;
        public const float TargetDistance_Far = -26f;
        public const float TargetDistance_Medium = -16f;
        public const float TargetDistance_Near = -6f;

        /// <summary>
        /// Returns the lifespan multiplier for each target type. Standard and any type without a
        /// case get 1.0, Hard and Pistol get 2.0, Small gets 1.25, EnemySoldier gets 1.10 and Knife
        /// gets 0.5.
        /// </summary>
        public static float LifespanFactor(TargetManager.TargetTypes targetType)
        {
           
            switch (targetType)
            { 
                case TargetManager.TargetTypes.EnemySoldier:
                    return 1.10f;
                case TargetManager.TargetTypes.Small:
                    return 1.25f;
                case TargetManager.TargetTypes.Knife:
					return 0.5f;
                case TargetManager.TargetTypes.Hard:
					return 2.0f;
                case TargetManager.TargetTypes.Pistol:
                    return 2.0f;
                default:
                    return 1.0f;
            }
        }       
    }
}
