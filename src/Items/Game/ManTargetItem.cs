/*
 * Draws a target as a textured quad that tracks the target's world position and swings through a
 * quarter turn about X over its lifespan. The constructor picks one of two textures at random,
 * from a knife set or a plain set according to the target, and sets material and lighting, with a
 * much higher ambient under the night light setting. DoUpdate turns the elapsed share of the
 * lifespan into a rotation. Over the first 3.5% the quad turns from a quarter turn to upright, it
 * stays upright until 90%, and over the last 10% it turns back.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;
using FiringRange2.Logic;
using FiringRange2.Logic.Stage;
using FiringRange2.Logic.Mode.Arcade;
using Quasar.GameUtils.Logic.Mode;

namespace FiringRange2.Items.Game
{
    class ManTargetItem : RenderItem
    {
        /// <summary>
        /// Source of position, spawn time, lifespan and stage timer, read again every frame.
        /// </summary>
        Target target;
        const float FADEIN_PERCENTAGE = 0.035f;
        const float FADEOUT_PERCENTAGE = 0.9f;


        public ManTargetItem(Target target)
        {
            Sized2DRectangleMesh rectMesh = new Sized2DRectangleMesh(GameGlobals.TargetSoldier_Size);

            // Each branch is an even coin flip between two textures, so the texture is fixed per
            // item for its whole life.
            if (!target.IsKnife)
            {
                if (GameMath.Random.NextBool())
                {
                    rectMesh.Texture = TextureManager.LoadTexture("Models/Target/ManTarget");
                }
                else
                {
                    rectMesh.Texture = TextureManager.LoadTexture("Models/Target/ManTarget2");
                }
            }
            else
            {
                if (GameMath.Random.NextBool())
                {
                    rectMesh.Texture = TextureManager.LoadTexture("Models/Target/ManTargetKnife");
                }
                else
                {
                    rectMesh.Texture = TextureManager.LoadTexture("Models/Target/ManTargetKnife2");
                }
            }

            // Moving the quad half its height along Y from its pivot puts the pivot at one edge,
            // so the rotations in DoUpdate swing it about that edge.
            rectMesh.Offset = new Vector2(0, GameGlobals.TargetSoldier_Size.Y * 0.5f);
            addMesh(rectMesh);

            Mesh.Shader = ShaderManager.Shaders["BaseNoNormal"];

            Mesh.Diffuse = Vector3.One;

            // The light setting read below requires the persistent data to be
            // ArcadePersistentGameData.
            ArcadePersistentGameData data = GameManager.PersistentData as ArcadePersistentGameData;
           
            Mesh.Ambient = new Vector3(0.6f);

            // At night the ambient is 7 instead of 0.6.
            if (data.LightSetting == ArcadePersistentGameData.LightSettings.Night)
            {
                Mesh.Ambient = new Vector3(7);
            }

            Mesh.FirstMaterial.Specular = new Vector3(0.2f);
            Mesh.FirstMaterial.Shininess = 8.0f;

            Transform.Translation = target.WorldPosition;
            // The initial angle matches the start of the fade-in, so the first frame does not
            // jump.
            Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, -MathHelper.PiOver2);

            this.target = target;
        }

        protected override void DoUpdate()
        {
            // Fraction of the lifespan elapsed. For example, spawn 1000, timer 3000 and lifespan
            // 4000 give 0.5, which is upright.
            float lifePer = (float) (target.Stage.Timer.TotalTime - target.SpawnTime) / target.Lifespan;
            
            if(lifePer < FADEIN_PERCENTAGE)
            {
                // Halfway through the fade-in, at lifePer 0.0175, the angle is -PiOver2 * (1 -
                // 0.5), which is an eighth turn.
                Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, -MathHelper.PiOver2 * ( 1 - lifePer / FADEIN_PERCENTAGE) );
            }
            else if(lifePer > FADEOUT_PERCENTAGE)
            {
                // At lifePer 0.95 the factor is (0.95 - 0.9) / 0.1 = 0.5, so the angle is an
                // eighth turn. At 1.0 it is back to a quarter turn.
                Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, -MathHelper.PiOver2 * (((lifePer - FADEOUT_PERCENTAGE) / (1.0f - FADEOUT_PERCENTAGE))));
            }
            else
            {
                Transform.Rotation = Quaternion.Identity;
            }

            // Refreshed every frame so the quad follows a moving target.
            Transform.Translation = target.WorldPosition;

            base.DoUpdate();
        }
    }
}
