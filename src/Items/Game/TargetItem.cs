/*
 * Draws one target: a copy of the target mesh, with a texture picked from the target's type,
 * placed and scaled from the Target it wraps. Each DoUpdate fades the item in and out over the
 * target's lifespan. It also swaps a hard target's texture as hits land, and copies the target's
 * position and radius again.
 */
using Microsoft.Xna.Framework;
using Quasar;
using FiringRange2.Logic.Stage;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.Items;
using System;
using Quasar.Global;
using Quasar.GameUtils.Logic.Mode;
using FiringRange2.Logic.Mode.Arcade;

namespace FiringRange2.Items.Game
{
    /// <summary>
    /// Reads from the Target it wraps and never writes to it.
    /// </summary>
    class TargetItem : RenderItem
    {
        /// <summary>
        /// These are fractions of the lifespan. The first 0.03 fades in, the part after 0.95 fades
        /// out, and the target is fully opaque in between.
        /// </summary>
        private const float FADEIN_PERCENTAGE = 0.03f;
        private const float FADEOUT_PERCENTAGE = 0.95f;

        private Target target;

        public TargetItem(Target target)
        {
            // Takes a Clone of the registered mesh rather than the registered instance itself,
            // because the material, alpha and texture set below belong to this one target.
            this.addMesh(MeshManager.Meshes["Target/TargetMesh"].Clone());

            ArcadePersistentGameData persistentData = GameManager.PersistentData as ArcadePersistentGameData;
            Mesh.Ambient = new Vector3(0.6f);
            // Night lighting raises ambient from 0.6 to 7.0 on every channel.
            if (persistentData.LightSetting == ArcadePersistentGameData.LightSettings.Night)
            {
                Mesh.Ambient = new Vector3(7.0f);
            }
            Mesh.Diffuse = Vector3.One;
            Mesh.FirstMaterial.Specular = new Vector3(0.2f);
            Mesh.FirstMaterial.Shininess = 8.0f;
            // Starts invisible, and DoUpdate sets the alpha from the elapsed time on the first
            // update.
            Mesh.Alpha = 0;

            // Target types with no case here, such as Knife or EnemySoldier, keep the texture the
            // cloned mesh already had.
            switch (target.TargetType)
            {
                case TargetManager.TargetTypes.Standard:
                    Mesh.Texture = TextureManager.LoadTexture("Models/Target/TargetTex");
                    break;
                case TargetManager.TargetTypes.Small:
                    Mesh.Texture = TextureManager.LoadTexture("Models/Target/TargetTexSmall");
                    break;
                case TargetManager.TargetTypes.Hard:
                    Mesh.Texture = TextureManager.LoadTexture("Models/Target/TargetTexHard3");
                    break;
                case TargetManager.TargetTypes.Pistol:
                    Mesh.Texture = TextureManager.LoadTexture("Models/Target/TargetTexPistol");
                    break;
            }

            this.Transform.Translation = target.WorldPosition;
            this.Transform.Scale = new Vector3(target.Radius);

            this.target = target;
        }

        protected override void DoUpdate()
        {
            // This is the fraction of the lifespan used so far: 0 at spawn and 1 when the lifespan
            // runs out. Both operands are cast to float, so the division is not integer division.
            float lifeTime = (float)(target.Stage.Timer.TotalTime - target.SpawnTime) / (float)target.Lifespan;

            // For example, a lifeTime of 0.015 gives 0.015 / 0.03 = 0.5. A lifeTime of 0.975 gives
            // 1 - 0.025 / 0.05 = 0.5, and the alpha reaches 0 at lifeTime 1.
            if (lifeTime < FADEIN_PERCENTAGE)
            {
                Alpha = lifeTime / FADEIN_PERCENTAGE;
            }
            else if (lifeTime > FADEOUT_PERCENTAGE)
            {
                Alpha = 1 - ((lifeTime - FADEOUT_PERCENTAGE) / (1 - FADEOUT_PERCENTAGE));
            }
            else
            {
                Alpha = 1;
            }

            if (target.IsHard)
            {
                // The texture follows the hit count: 0 hits shows Hard3, 1 hit shows Hard2, and 2
                // or more hits show Hard1. GameGlobals.HardTargetHits is 3.
                switch (target.ReceivedHits.Count)
                {
                    case 0:
                        Mesh.Texture = TextureManager.LoadTexture("Models/Target/TargetTexHard3");
                        break;
                    case 1:
                        Mesh.Texture = TextureManager.LoadTexture("Models/Target/TargetTexHard2");
                        break;
                    case 2:
                    default:
                        Mesh.Texture = TextureManager.LoadTexture("Models/Target/TargetTexHard1");
                        break;
                }
            }
                        
            // Re-read on every update so the item follows any change to the target's position or
            // radius.
            this.Transform.Translation = target.WorldPosition;
            this.Transform.Scale = new Vector3(target.Radius);

            base.DoUpdate();
        }
    }
}
