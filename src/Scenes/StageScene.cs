/*
 * Builds and runs the 3D view of one shooting stage. The constructor loads the range scenery, its
 * collision triangles, a light, sandbags, particle systems and sounds, then subscribes to the
 * stage's and the player's events. After that the stage drives the scene through those handlers:
 * they create or remove a render item for each target, keyed by target id, play panned sounds and
 * burst particles where shots land. Update only adjusts the ambience volume before deferring to
 * the base scene. Dispose unsubscribes every handler, releases the audio objects and clears the
 * stage reference.
 */
using FiringRange2.Items.Game;
using FiringRange2.Logic;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Logic.Stage;
using static FiringRange2.Logic.Stage.Weapon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Audios;
using Quasar.Elements;
using Quasar.Global;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Global.Utils;
using Quasar.Particles;
using Quasar.Xml;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace FiringRange2.Scenes
{
    class StageScene : Scene
    {
        #region Constructors

        /// <summary>
        /// GameManager.PersistentData is expected to be an ArcadePersistentGameData. The as-cast
        /// yields null for any other type, and the light switch below would then throw.
        /// </summary>
        public StageScene( Stage stage )
        {
            this.stage = stage;
            
            //Level
            gameCamera = new GameCamera( stage );
            Camera = gameCamera;
            Add( gameCamera );

            // These defaults give the day look. The Night case overrides diffuse, specular and
            // ambient, while Day only repositions the light. Any other setting keeps these values
            // at the default translation.
            light = new Light( Vector3.One );
            light.Ambient = Vector3.One;
            light.Specular = Vector3.One;
            light.Attenuation = new Vector3(1f,0,0);
            ArcadePersistentGameData persistantData = GameManager.PersistentData as ArcadePersistentGameData;
            switch ( persistantData.LightSetting )
            {
                case ArcadePersistentGameData.LightSettings.Day:
                    {
                        light.Transform.Translation = new Vector3( 16f , 38 , 32 );
                        break;
                    }
                case ArcadePersistentGameData.LightSettings.Night:
                    {
                        light.Transform.Translation = new Vector3( -16f , 38 , 32 );
                        light.Diffuse = new Vector3( 0.2f , 0.2f , 0.3f );
                        light.Specular = new Vector3( 0.6f , 0.6f , 0.9f );
                        light.Ambient = new Vector3( 0.125f );
                        break;
                    }
            }
            addLight( light );

            Add( new PlayerItem( stage.Player ) );
            Add( new HitScoresItem( stage ) );
            Add( new ShadowsItem( stage ) );

            // The visible scenery and the model used for bullet collisions are loaded separately.
            // Only the collision model's triangles are kept, in scenarioCollisions, and every shot
            // ray is tested against them.
            backgroundScene = ElementLoader.Load( "Models/FiringRangeScene/FiringRangeScene" );
            var collisionModel = Engine.ContentManager.Load< Model >( "Models/FiringRangeScene/Collision" );
            Picking.ExtractTriangles( scenarioCollisions , collisionModel );

            // Range comes from the weapon in multiplayer (Pistol and SMG are short; SniperRifle
            // and AssaultRifle are long) and from the saved range otherwise. Any unlisted value
            // leaves it short.
            bool longRange = false;
            if ( persistantData.IsMultiplayer )
            {
                switch ( persistantData.Multiplayer.WeaponType )
                {
                    case WeaponTypes.Pistol:
                    case WeaponTypes.SMG:
                    {
                        longRange = false;
                        break;
                    }
                    case WeaponTypes.SniperRifle:
                    case WeaponTypes.AssaultRifle:
                    {
                        longRange = true;
                        break;
                    }
                }
            }
            else
            {
                switch ( persistantData.Range )
                {
                    case ArcadePersistentGameData.Ranges.Short:
                        {
                            longRange = false;
                            break;
                        }
                    case ArcadePersistentGameData.Ranges.Long:
                        {
                            longRange = true;
                            break;
                        }
                }
            }
            
            // The background is shifted by the negated 2D position, with Y mapped onto Z, so the
            // chosen spot lands at the origin. The parent element then rotates about Up, so the
            // rotation pivots on that spot. For example, position (10, 40) puts the background at
            // (-10, 0, -40).
            var scenarioPosition = ( longRange )
                                                     ? ScenarioPositionManager.GetRandomLongPosition()
                                                     : ScenarioPositionManager.GetRandomShortPosition();


            backgroundScene.Transform.Translation = new Vector3( -scenarioPosition.Position.X , 0 , -scenarioPosition.Position.Y );

            // The light is attached under the background scene, so its translation set above is
            // placed with the shifted and rotated scenery.
            backgroundScene.addChild( light );

            scenarioElement = new Element();
            scenarioElement.addChild( backgroundScene );
            scenarioElement.Transform.Rotation = Quaternion.CreateFromAxisAngle( Vector3.Up , scenarioPosition.Rotation );

            Add( scenarioElement );

            sandbagElement = ModelLoader.LoadModelDefinition( "SandBagPlayerModel" );
            sandbagElement.Transform.Translation = new Vector3( 0 , 0 , -1 );
            Add( sandbagElement );

            targetBreakParticle = ParticleSystem.Load( "TargetBreak" );
            Add( targetBreakParticle );

            bulletHitParticle = ParticleSystem.Load( "BulletHit" );
            Add( bulletHitParticle );

            // Appear, disappear and bullseye sounds use pools of size 4. Voice lines and the knife
            // hit use single SimpleAudio instances.
            targetAppearAudio = new PooledAudio( SoundEffectManager.SoundEffects[ "TargetAppear" ] , 4 );
            targetDisappearAudio = new PooledAudio( SoundEffectManager.SoundEffects[ "TargetDisappear" ] , 4 );

            // A single group holds the four hit variants. Its Pan and Volume are overwritten
            // before each Start in stage_OnTargetHit.
            targetAudio = new GroupedAudio();
            targetAudio.AddAudio( SoundEffectManager.SoundEffects[ "Target1" ] );
            targetAudio.AddAudio( SoundEffectManager.SoundEffects[ "Target2" ] );
            targetAudio.AddAudio( SoundEffectManager.SoundEffects[ "Target3" ] );
            targetAudio.AddAudio( SoundEffectManager.SoundEffects[ "Target4" ] );
            targetKnifeAudio = new SimpleAudio( SoundEffectManager.SoundEffects[ "TargetKnife" ] );

            bullseyeAudio = new PooledAudio( SoundEffectManager.SoundEffects[ "BullseyeSound" ] , 4 );

            ambienceSound = new SimpleAudio( SoundEffectManager.SoundEffects[ "Ambience" ] );
            // The ambience starts looping here and is never stopped by the scene itself. Update
            // only changes its volume, and Dispose releases it.
            ambienceSound.Loop = true;
            ambienceSound.Start();

            firstRoundSound = new SimpleAudio( SoundEffectManager.SoundEffects[ "Voices/FirstRound" ] );
            nextRoundSound = new SimpleAudio( SoundEffectManager.SoundEffects[ "Voices/NextRound" ] );
            roundCompleteSound = new SimpleAudio( SoundEffectManager.SoundEffects[ "Voices/RoundComplete" ] );
            roundFailedSound = new SimpleAudio( SoundEffectManager.SoundEffects[ "Voices/RoundFailed" ] );

            cheerSound = new GroupedAudio();
            cheerSound.AddAudio( SoundEffectManager.SoundEffects[ "Voices/Amazing" ] );
            cheerSound.AddAudio( SoundEffectManager.SoundEffects[ "Voices/Awesome" ] );
            cheerSound.AddAudio( SoundEffectManager.SoundEffects[ "Voices/Excellent" ] );
            cheerSound.AddAudio( SoundEffectManager.SoundEffects[ "Voices/Good" ] );
            cheerSound.AddAudio( SoundEffectManager.SoundEffects[ "Voices/Great" ] );
            cheerSound.AddAudio( SoundEffectManager.SoundEffects[ "Voices/Incredible" ] );

            // Each subscription here has a matching unsubscribe in Dispose. Any handler added here
            // must also be removed there.
            stage.OnTargetSpawn += OnTargetSpawn;
            stage.OnTargetRemoved += OnTargetRemoved;
            stage.OnTargetBroken += stage_OnTargetBroken;
            stage.OnTargetHit += stage_OnTargetHit;
            stage.OnRoundPrepared += stage_OnRoundPrepared;
            stage.OnRoundEnded += stage_OnRoundEnded;

            stage.Player.OnWeaponShoot += Player_OnWeaponShoot;

            XACTJukebox.Instance.StartSonglist( "Game" );
        }

        /// <summary>
        /// The knife sound plays only when the target is a knife and the hit itself was a knife
        /// hit. Every other hit plays the grouped sound, panned by X and louder with depth. Volume
        /// is clamp((Z+6)/-26) scaled into 0.5..1: Z = -6 gives 0.5, Z = -19 gives 0.75, Z = -32
        /// gives 1.0, and Z above -6 stays at 0.5.
        /// </summary>
        void stage_OnTargetHit( Stage arg1 , Target arg2 , bool knife )
        {
            if ( arg2.IsKnife && knife )
            {
                targetKnifeAudio.Start();
                // Speed is varied by up to ±0.1 around 1 on each knife hit.
                targetKnifeAudio.Speed = 1f + GameMath.Random.NextFloat( -0.1f , 0.1f );
            }
            else
            {
                targetAudio.Pan = getTargetPan( arg2 );
                targetAudio.Volume = GameMath.Clamp( 0 , 1 , ( arg2.Position.Z + 6f ) / -26f ) * 0.5f + 0.5f;
                targetAudio.Start();
            }

            // Soldier and knife targets burst at half the soldier height above their position.
            // Other targets burst at the position itself.
            Vector3 center = arg2.Position;
            if ( arg2.IsSoldier || arg2.IsKnife )
            {
                center += new Vector3( 0f, GameGlobals.TargetSoldier_Size.Y * 0.5f, 0f );
            }
            targetBreakParticle.Burst( center );
        }

        /// <summary>
        /// The ray starts at the fixed player position and points along the shot direction. It is
        /// tested against the collision triangles using the background's current world matrix, so
        /// hits follow the randomized scenery placement. A null distance means nothing was hit, and
        /// no particle appears.
        /// </summary>
        void Player_OnWeaponShoot( Weapon arg1 , Vector3 arg2 )
        {
            Ray ray = new Ray( GameGlobals.PlayerPosition , arg2 );
            bool isInside;
            Vector3 p0 , p1 , p2;
            Matrix m = backgroundScene.Transform.WorldMatrix;
            var nDistance = Picking.RayIntersectsModel( ray , scenarioCollisions , ref m , out isInside , out p0 , out p1 , out p2 );
            if ( nDistance != null )
            {
                // The impact point is the ray origin plus the returned distance times the shot
                // direction.
                bulletHitParticle.Burst( ray.Position + nDistance.Value * arg2 );
            }
        }

        private void stage_OnRoundEnded( Stage obj )
        {
            // The outcome voice is chosen purely from RoundPassed when the stage reports the
            // round's end.
            if ( obj.TargetManager.RoundPassed )
            {
                roundCompleteSound.Start();
            }
            else
            {
                roundFailedSound.Start();
            }
        }

        private void stage_OnRoundPrepared( Stage obj )
        {
            // Round index 0 plays the first-round voice; every later round plays the next-round
            // voice.
            if ( obj.TargetManager.CurrentRound > 0 )
            {
                nextRoundSound.Start();
            }
            else
            {
                firstRoundSound.Start();
            }
        }

        /// <summary>
        /// Non-bullseye breaks produce no sound here. On a bullseye, the cheer is added only at
        /// heat level 3 or more and when BullseyeHits is even. At heat 3, for example, a count of 4
        /// cheers and a count of 5 does not.
        /// </summary>
        private void stage_OnTargetBroken( Stage arg1 , Target arg2 , Vector3 arg3 , int score , bool bullseye )
        {
            if ( bullseye )
            {
                bullseyeAudio.Start();
                if ( stage.TargetManager.HeatLevel >= 3 )
                {
                    if ( stage.TargetManager.BullseyeHits % 2 == 0 )
                    {
                        cheerSound.Start();
                    }
                }
            }
        }
        #endregion

        #region Properties

        public GameCamera GameCamera
        {
            get { return gameCamera; }
        }

        #endregion
        #region Members

        Stage stage;
        Light light;
        GameCamera gameCamera;

        /// <summary>
        /// Render items are keyed by Target.Id, split into man-shaped targets (EnemySoldier, Knife)
        /// and all others. Spawn and removal must use the same type test so each lookup hits the
        /// right dictionary. Dictionary.Add throws on a repeated id, and the indexer throws on an
        /// id that was never added.
        /// </summary>
        private Dictionary< int , TargetItem > targetNodes = new Dictionary< int , TargetItem >( 5 );
        private Dictionary< int , ManTargetItem > manTargetNodes = new Dictionary< int , ManTargetItem >( 5 );

        private ParticleSystem targetBreakParticle;
        private ParticleSystem bulletHitParticle;
        private GroupedAudio targetAudio;
        private SimpleAudio targetKnifeAudio;
        private PooledAudio bullseyeAudio;
        private PooledAudio targetAppearAudio;
        private PooledAudio targetDisappearAudio;

        private SimpleAudio ambienceSound;
        private SimpleAudio firstRoundSound;
        private SimpleAudio nextRoundSound;
        private SimpleAudio roundCompleteSound;
        private SimpleAudio roundFailedSound;
        private GroupedAudio cheerSound;
        
        private Element scenarioElement;
        private Element backgroundScene;
        private RenderItem sandbagElement;
        /// <summary>
        /// This list is filled once in the constructor by Picking.ExtractTriangles and read by
        /// every shot's ray test.
        /// </summary>
        private List<Vector3> scenarioCollisions = new List<Vector3>(); 
        #endregion
        #region Methods
        /// <summary>
        /// The appear sound is panned to the target before its render item is created. The item is
        /// both added to the scene and recorded by id so OnTargetRemoved can find and remove it.
        /// </summary>
        private void OnTargetSpawn( Stage stage , Target target )
        {
            targetAppearAudio.Pan = getTargetPan( target );
            targetAppearAudio.Start();

            if ( target.TargetType == TargetManager.TargetTypes.EnemySoldier || target.TargetType == TargetManager.TargetTypes.Knife )
            {
                ManTargetItem manTargetNode = new ManTargetItem( target );
                Add( manTargetNode );
                manTargetNodes.Add( target.Id , manTargetNode );
            }
            else
            {
                TargetItem targetNode = new TargetItem( target );
                Add( targetNode );
                targetNodes.Add( target.Id , targetNode );
            }
        }

        /// <summary>
        /// Maps the target's X position onto stereo pan, reaching the edge at ±5 units. X = 2.5
        /// gives 0.5, and X = -8 clamps to -1.
        /// </summary>
        private float getTargetPan( Target t )
        {
            return GameMath.Clamp( -1f , 1f , t.Position.X / 5f );
        }

        private void OnTargetRemoved( Stage stage , Target target )
        {
            // Broken targets already produced their hit and break effects, and removals outside
            // playable state stay silent. So the disappear sound plays only for live targets
            // leaving during play.
            if ( stage.IsInPlayableState && !target.IsBroken )
            {
                targetDisappearAudio.Pan = getTargetPan( target );
                targetDisappearAudio.Start();
            }

            if ( target.TargetType == TargetManager.TargetTypes.EnemySoldier || target.TargetType == TargetManager.TargetTypes.Knife )
            {
                Remove( manTargetNodes[ target.Id ] );
                manTargetNodes.Remove( target.Id );
            }
            else
            {
                Remove( targetNodes[ target.Id ] );
                targetNodes.Remove( target.Id );
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Each audio object is disposed and its field cleared. Particle systems and scene items
        /// added with Add are left to the base scene.
        /// </summary>
        public override void Dispose()
        {
            // These unsubscribes let the stage and its player drop their references to this scene.
            stage.OnTargetSpawn -= OnTargetSpawn;
            stage.OnTargetRemoved -= OnTargetRemoved;
            stage.OnTargetBroken -= stage_OnTargetBroken;
            stage.OnRoundPrepared -= stage_OnRoundPrepared;
            stage.OnRoundEnded -= stage_OnRoundEnded;
            stage.OnTargetHit -= stage_OnTargetHit;
            stage.Player.OnWeaponShoot -= Player_OnWeaponShoot;

            if ( ambienceSound != null )
            {
                ambienceSound.Dispose();
                ambienceSound = null;
            }

            if ( targetKnifeAudio != null )
            {
                targetKnifeAudio.Dispose();
                targetKnifeAudio = null;
            }

            if ( firstRoundSound != null )
            {
                firstRoundSound.Dispose();
                firstRoundSound = null;
            }

            if ( nextRoundSound != null )
            {
                nextRoundSound.Dispose();
                nextRoundSound = null;
            }

            if ( roundCompleteSound != null )
            {
                roundCompleteSound.Dispose();
                roundCompleteSound = null;
            }

            if ( roundFailedSound != null )
            {
                roundFailedSound.Dispose();
                roundFailedSound = null;
            }

            if ( cheerSound != null )
            {
                cheerSound.Dispose();
                cheerSound = null;
            }

            if ( targetAudio != null )
            {
                targetAudio.Dispose();
                targetAudio = null;
            }

            if ( targetAppearAudio != null )
            {
                targetAppearAudio.Dispose();
                targetAppearAudio = null;
            }

            if ( targetDisappearAudio != null )
            {
                targetDisappearAudio.Dispose();
                targetDisappearAudio = null;
            }

            if ( bullseyeAudio != null )
            {
                bullseyeAudio.Dispose();
                bullseyeAudio = null;
            }

            // The stage reference is cleared before base.Dispose, so Update would throw if called
            // after this.
            stage = null;

            base.Dispose();
        }

        public override void Update()
        {
            // Ambience plays at half volume while the stage is paused and at full volume
            // otherwise. It is re-evaluated every frame.
            ambienceSound.Volume = stage.IsPaused ? 0.5f : 1f;
            base.Update();
        }

        public override void Render()
        {
            base.Render();
        }

        #endregion
    }
}
