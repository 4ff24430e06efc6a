using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic;
using Quasar.Global;
using System;

namespace FiringRange2.Logic.Stage
{
    /// <summary>
    /// Representation of a stage entity.
    /// </summary>
    internal class Entity : IDisposable
    {
        /// <summary>
        /// The id counter.
        /// </summary>
        private static int idCount;

        /// <summary>
        /// The id of the entity.
        /// </summary>
        private int id;
        /// <summary>
        /// Reference for the entity's stage.
        /// </summary>
        private Stage stage;
        /// <summary>
        /// The speed of the entity.
        /// </summary>
        protected Vector3 speed;
        /// <summary>
        /// Position of the entity.
        /// </summary>
        protected Vector3 position;

        /// <summary>
        /// Creates a new entity.
        /// </summary>
        /// <param name="stage">the entity's stage.</param>
        /// <param name="size">the entity's size.</param>
        public Entity(Stage stage, Vector2 size)
        {
            this.stage = stage;

            RenewID();
        }

        /// <summary>
        /// Reset the id for the next entities.
        /// </summary>
        public static void ResetIDs()
        {
            idCount = 0;
        }

        /// <summary>
        /// Renews the id for itself.
        /// </summary>
        protected void RenewID()
        {
            // Ids come from a shared static counter, so they stay unique only until ResetIDs is
            // called; not thread-safe.
            id = idCount++;
        }

        /// <summary>
        /// The entity's id.
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// The entity's stage.
        /// </summary>
        public Stage Stage
        {
            get
            {
                return stage;
            }
        }

        /// <summary>
        /// The entity's speed.
        /// </summary>
        public Vector3 Speed
        {
            get
            {
                return speed;
            }
        }

        /// <summary>
        /// Determines if the entity is moving.
        /// </summary>
        public bool Moving
        {
            get
            {
                return !GameMath.ZeroLength(speed);
            }
        }

        /// <summary>
        /// The entity's position.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return position;
            }
        }

        /// <summary>
        /// Changes the entity's position.
        /// </summary>
        /// <param name="position">the new position.</param>
        public void SetPosition(Vector3 position)
        {
            this.position = position;
        }

        /// <summary>
        /// The entity's position in the world.
        /// </summary>
        public Vector3 WorldPosition
        {
            get
            {
                return Stage.WorldPosition(Position);
            }
        }

        /// <summary>
        /// Disposes the entity's resources.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Updates the entity.
        /// </summary>
        public virtual void Update()
        {
            // Moves by speed times the last frame interval in seconds, e.g. speed 2 over 0.5 s
            // moves 1 unit.
            position += stage.Timer.LastIntervalSeconds * speed;
        }
    }

    /// <summary>
    /// A reusable stage entity.
    /// </summary>
    internal class ReusableEntity : Entity, IReusableEntity
    {
        /// <summary>
        /// Determines if the entity has been released.
        /// </summary>
        private bool released;
        
        /// <summary>
        /// Determines if the entity has been released.
        /// </summary>
        public bool Released
        {
            get
            {
                return released;
            }
        }

        /// <summary>
        /// Creates a reusable entity.
        /// </summary>
        /// <param name="stage">the entity's stage.</param>
        /// <param name="size">the entity's size.</param>
        public ReusableEntity(Stage stage, Vector2 size)
            : base(stage, size)
        {
            // Starts released; it becomes live only through Init.
            this.released = true;
        }

        /// <summary>
        /// Initializes the entity at given position.
        /// </summary>
        /// <param name="position">the entity's initial position.</param>
        protected void Init(Vector3 position)
        {
            SetPosition(position);
            released = false;

            // Reused entities get a new id on each Init, so an id never spans two lives of a
            // pooled object.
            RenewID();
        }

        /// <summary>
        /// Releases the entity.
        /// </summary>
        public virtual void Release()
        {
            released = true;
        }

        /// <summary>
        /// Disposes the entity's resources.
        /// </summary>
        public override void Dispose()
        {
            // Release runs at most once here so overrides are not triggered twice on disposal.
            if (!Released)
            {
                Release();
            }
            
            base.Dispose();
        }
    }

    /// <summary>
    /// Representation of a target.
    /// </summary>
    internal class Target : ReusableEntity
    {
        /// <summary>
        /// The parameters of spawn of a target.
        /// </summary>
        public struct TargetSpawnParameters
        {
            /// <summary>
            /// The position of a target.
            /// </summary>
            public Vector3 Position;
            /// <summary>
            /// The Speed of a target.
            /// </summary>
            public Vector3 Speed;
            /// <summary>
            /// The type of a target.
            /// </summary>
            public TargetManager.TargetTypes Type;
            /// <summary>
            /// The duration of a target on screen.
            /// </summary>
            public int Lifespan;
            /// <summary>
            /// Parameter used by yellow targets to determine its move destinaton.
            /// </summary>
            public int Slot;
        }

        /// <summary>
        /// Determines if a target was broken.
        /// </summary>
        private bool broken;
        
        /// <summary>
        /// Determines if a target was broken hitting a small target.
        /// </summary>
        private bool hitSmallTarget;

        /// <summary>
        /// Determines if a target was hit outside of its hitbox. 
        /// </summary>
        private bool hitOutsideTarget;

        /// <summary>
        /// The spawn time of a target.
        /// </summary>
        private long spawnTime;
        /// <summary>
        /// The type of a target.
        /// </summary>
        private TargetManager.TargetTypes targetType;
        /// <summary>
        /// The list of target bullet hits.
        /// Used by hard targets.
        /// </summary>
        private System.Collections.Generic.List<float> receivedHits=new System.Collections.Generic.List<float>(10);
        /// <summary>
        /// The target's lifespan.
        /// </summary>
        private int lifespan;
        /// <summary>
        /// Parameter used by yellow targets to determine its move destinaton.
        /// </summary>
        private int slot;
        
        /// <summary>
        /// Creates a new target.
        /// </summary>
        /// <param name="stage">the target's stage.</param>
        public Target(Stage stage) : base(stage, Vector2.Zero)
        {
        }
        
        #region properties
        /// <summary>
        /// Determines if a target was broken.
        /// </summary>
        public bool IsBroken
        {
            get
            {
                return broken;
            }
        }
        
        /// <summary>
        /// Determines if a target was broken hitting a small target.
        /// </summary>
        public bool HitSmallTarget
        {
            get
            {
                return hitSmallTarget;
            }
        }

        /// <summary>
        /// Determines if a target was hit outside of its hitbox. 
        /// </summary>
        public bool HitOutsideTarget
        {
            get
            {
                return hitOutsideTarget;
            }
        }
        
        /// <summary>
        /// The target's radius.
        /// </summary>
        public float Radius
        {
            get
            {
                return GameGlobals.TargetRadius(targetType);
            }
        }
        
        /// <summary>
        ///  The target's spawn time.
        /// </summary>
        public long SpawnTime
        {
            get
            {
                return spawnTime;
            }
        }
        
        /// <summary>
        /// The target's type.
        /// </summary>
        public TargetManager.TargetTypes TargetType
        {
            get
            {
                return targetType;
            }
        }
        
        /// <summary>
        /// Determines if a target is small.
        /// </summary>
        public bool IsSmall
        {
            get
            {
                return targetType == TargetManager.TargetTypes.Small;
            }
        } 
        
        /// <summary>
        /// Determines if a target is hard.
        /// </summary>
        public bool IsHard
        {
            get
            {
                return targetType == TargetManager.TargetTypes.Hard;
            }
        }

        /// <summary>
        /// Determines if a target is a knife target.
        /// </summary>
        public bool IsKnife
        {
            get
            {
                return targetType == TargetManager.TargetTypes.Knife;
            }
        }

        /// <summary>
        /// Determines if a target is a soldier.
        /// </summary>
        public bool IsSoldier
        {
            get
            {
                return targetType == TargetManager.TargetTypes.EnemySoldier;
            }
        }
        /// <summary>
        /// The target's lifespan.
        /// </summary>
        public int Lifespan
        {
            get
            {
                return lifespan;
            }
        }

        /// <summary>
        /// The target's slot.
        /// </summary>
        public int Slot
        {
            get
            {
                return slot;
            }
        }

        /// <summary>
        /// The list of target bullet hits.
        /// Used by hard targets.
        /// </summary>
        public System.Collections.Generic.List<float> ReceivedHits {
            get {
                return receivedHits;
            }
        }

        #endregion properties

        /// <summary>
        /// Initializes the target.
        /// </summary>
        /// <param name="spawnParameters">the parameters of the target's spawn.</param>
        public void Init(ref TargetSpawnParameters spawnParameters)
        {
            speed = spawnParameters.Speed;
            spawnTime = Stage.Timer.TotalTime;
            lifespan = spawnParameters.Lifespan;
            slot = spawnParameters.Slot;
            broken = false;
            targetType = spawnParameters.Type;
            // Hits from an earlier life of a pooled target must not count towards this one's
            // three-hit break.
            receivedHits.Clear();
            // The base Init runs last; it marks the target live and assigns a new id after all
            // fields are set.
            Init(spawnParameters.Position);
        }

        /// <summary>
        /// Updates the target.
        /// </summary>
        public override void Update()
        {
            // Expiry is reported every update while unbroken and past lifespan; the stage is
            // expected to release it.
            if (!IsBroken && Stage.Timer.TimeSince(spawnTime) >= lifespan)
            {
                Stage.TargetTimeExceeded(this);
            }

            base.Update();
        }

        /// <summary>
        /// Hits the target with a weapon.
        /// </summary>
        /// <param name="weapon">the weapon that hit the target.</param>
        /// <param name="hitPoint">the point of target hit.</param>
        /// <returns>True if it hits.</returns>
        public bool Hit(Weapon weapon, Vector3 hitPoint)
        {
            // Knife targets accept any hit without breaking; only TryKnife breaks them.
            if (IsKnife)
            {
                return true;
            }

            if (IsHard)
            {
                float distance = (hitPoint - Position).Length();

                receivedHits.Add(distance);

                // A hard target breaks on its third hit; more hits after that are still recorded
                // but Break does nothing.
                if (receivedHits.Count >= 3)
                {
                    Break(hitPoint);
                }

                return true;
            }

            if (!IsBroken)
            {
                // A primary weapon hitting a pistol target counts as expiry, not a break, so it
                // scores nothing.
                if (targetType == TargetManager.TargetTypes.Pistol && weapon.IsPrimary)
                {
                    Stage.TargetTimeExceeded(this);
                    return true;
                }

                // hitOutsideTarget comes from the last Intersects call, so Intersects must run
                // before Hit.
                if (targetType == TargetManager.TargetTypes.EnemySoldier && hitOutsideTarget)
                {
                    return false;
                }

                Break(hitPoint);
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries to break the target because a knife hit it.
        /// </summary>
        /// <returns>True if it hits and broke.</returns>
        public bool TryKnife()
        {
            if (IsKnife)
            {
                Break(position);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Breaks the target.
        /// </summary>
        /// <param name="hitPoint">the point of target hit.</param>
        /// <returns>True if the target was broken by this call.</returns>
        public bool Break(Vector3 hitPoint)
        {
            if (!IsBroken)
            {
                broken = true;

                bool bullseye = false;

                float point = 1;
                int score = 0;
                if (IsSoldier) {
                    if (hitSmallTarget) {
                        // Soldier zones are offsets from the target position; the small zone gives
                        // double the big zone's base score.
                        Vector3 smallTargetPos = position + new Vector3(GameGlobals.TargetSoldier_SmallTargetPos, 0);

                        float distance2 = Vector3.Distance(hitPoint, smallTargetPos);
                        // Accuracy factor falls from 1 at the centre to 0.2 at the zone edge and
                        // stays clamped beyond.
                        point = GameMath.InterpolateClamp(1, 0.2f, distance2/GameGlobals.TargetSoldier_SmallRadius);
                        score = 2500;

                        bullseye = true;
                    } else {
                        Vector3 bigTargetPos = position + new Vector3(GameGlobals.TargetSoldier_BigTargetPos, 0);

                        float distance = Vector3.Distance(hitPoint, bigTargetPos);
                        point = GameMath.InterpolateClamp(1, 0.2f, distance/GameGlobals.TargetSoldier_BigRadius);
                        score = 1250;

                        bullseye = false;
                    }
                } else {
                    // Other kinds of target
                    if (!IsKnife)
                    {
                        float distance = 0;
                        if (IsHard)
                        {
                            float distances = 0;
                            foreach(float aux in receivedHits)
                            {
                                float result = (float)aux;
                                distances += result;
                            }
                            // Hard targets are scored on the mean distance of all recorded hits,
                            // not the final one; receivedHits is never empty here because IsHard
                            // only breaks after three hits.
                            distance = distances / receivedHits.Count;
                        }
                        else
                        {
                            distance = (hitPoint - Position).Length();
                        }
                        

                        if (distance <= GameGlobals.BullseyeRadius(TargetType))
                        {
                            bullseye = true;
                        }

                        point = GameMath.InterpolateClamp(1, 0.2f, distance / Radius);

                        // Types not listed here keep a base score of 0.
                        switch (targetType)
                        {
                            case TargetManager.TargetTypes.Pistol: score = 2000; break;
                            case TargetManager.TargetTypes.Small: score = 1500; break;
                            case TargetManager.TargetTypes.Hard: score = 3000; break;
                            case TargetManager.TargetTypes.Standard: score = 1000; break;
                        }
                    }
                    else
                    {
                        score = 1500;
                    }
                }               

                if (IsKnife)
                {
                    bullseye = false;
                }

                // Time factor is 1 at spawn, down to 0.2 at the end of the lifespan. A lifespan of
                // 0 divides by zero.
                float elapsedPart = ((float)Stage.Timer.TotalTime - SpawnTime) / Lifespan;
                float appearScore = GameMath.InterpolateClamp(1, 0.2f, elapsedPart);

                float multi = point * appearScore * score;

                // Rounds to the nearest multiple of 5, e.g. 0.9 × 0.8 × 1000 = 720 stays 720, and
                // 733 becomes 735.
                int result3 = (int)Math.Round(Math.Round(multi/5)*5);

                Stage.TargetBroken(this, hitPoint, result3, bullseye);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if the target intersects a ray.
        /// </summary>
        /// <param name="ray">the ray.</param>
        /// <param name="point">the point of intersection</param>
        /// <returns>True if it intersects.</returns>
        public bool Intersects(Ray ray, out Vector3 point)
        {
            if (IsKnife)
            {
                point = position;
                return true;
            }

            // Hits are tested against the plane through the target's depth, facing toward -Z.
            Plane hitBox = new Plane(-Vector3.UnitZ, position.Z);

            float? result = ray.Intersects(hitBox);

            if (result != null)
            {
                Vector3 resultPoint = ray.Position + ray.Direction * result.Value;

                if (IsSoldier)
                {
                    // The soldier's box is centred on X and spans its height upward from
                    // position.Y.
                    if ((Math.Abs(position.X - resultPoint.X) < GameGlobals.TargetSoldier_Size.X * 0.5f)
                      && GameMath.Between(position.Y, GameGlobals.TargetSoldier_Size.Y, resultPoint.Y))
                    {
                        hitOutsideTarget = false;

                        Vector3 smallTargetPos = position + new Vector3(GameGlobals.TargetSoldier_SmallTargetPos, 0);

                        // The small zone is tested first so a hit inside both counts as a
                        // small-zone hit.
                        if (Vector3.Distance(resultPoint, smallTargetPos) < GameGlobals.TargetSoldier_SmallRadius)
                        {
                            point = resultPoint;
                            hitSmallTarget = true;
                            return true;
                        }

                        Vector3 bigTargetPos = position + new Vector3(GameGlobals.TargetSoldier_BigTargetPos, 0);

                        if (Vector3.Distance(resultPoint, bigTargetPos) < GameGlobals.TargetSoldier_BigRadius)
                        {
                            point = resultPoint;
                            hitSmallTarget = false;
                            return true;
                        }
                        else
                        {
                            // Inside the box but outside both zones still returns true; Hit then
                            // rejects it with the flag set here.
                            hitOutsideTarget = true;
                            point = resultPoint;
                            return true;
                        }
                    }
                }
                else
                {
                    if (Vector3.Distance(resultPoint, position) < Radius)
                    {
                        point = resultPoint;
                        return true;
                    }
                }
            }

            point = Vector3.Zero;
            return false;
        }
    }
}
