/*
 * Draws and animates the first-person weapon view: the gun and its hands, a knife and its hands, a
 * muzzle flash light, particles, a bullet trail and the player's sounds. The constructor builds a
 * child tree, with hands, light and particles under the gun so they follow its pose, and
 * subscribes to player and stage events. The event handlers fire one-shot effects for shooting,
 * reloading, empty clicks and weapon swaps. Each frame DoUpdate picks a target pose, eases the gun
 * toward it with sway, fades the flash, drives breath and heartbeat audio and animates the knife.
 * Fields holding last frame's values let it react only on changes, and Dispose undoes the
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using Quasar;
using Microsoft.Xna.Framework;
using Quasar.Audios;
using FiringRange2.Logic;
using FiringRange2.Logic.Stage;
using Quasar.Particles;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;
using Quasar.GameUtils.Logic.Mode;
using static FiringRange2.Logic.SkinManager;
using FiringRange2.Logic.Mode.Arcade;
using Quasar.Global;
using XnaAudio = Microsoft.Xna.Framework.Audio;
using QuasarElements = Quasar.Elements;
using QuasarRender = Quasar.Render;
using QuasarGlobal = Quasar.Global;
using QuasarAudios = Quasar.Audios;

namespace FiringRange2.Items.Game
{
    class PlayerItem: RenderItem
    {
        /// <summary>
        /// Source of every state read here; the four events hooked in the constructor are removed
        /// again in Dispose.
        /// </summary>
        Player player;

        /// <summary>
        /// Parent of hands, so moving or rotating the gun carries the hands, light and gun
        /// particles with it.
        /// </summary>
        RenderItem gun;
        RenderItem hands;

        /// <summary>
        /// Parent of knifeHands; shown only while the player is knifing.
        /// </summary>
        RenderItem knife;
        RenderItem knifeHands;

        /// <summary>
        /// Yaw and pitch from the previous frame; their difference drives the gun sway.
        /// </summary>
        Vector2 lastYawPitch;
        /// <summary>
        /// Pose chosen on the previous frame, so the reload-end sound plays once on entering
        /// ReloadFinished.
        /// </summary>
        WeaponTransformState lastWeaponState;

        ParticleSystem muzzleParticle;
        ParticleSystem bulletCaseParticle;
        /// <summary>
        /// Rebuilt on every weapon switch, because the sound asset name comes from the weapon name.
        /// </summary>
        QuasarAudios.PooledAudio shotAudio;
        QuasarAudios.PooledAudio bulletCaseAudio;
        QuasarAudios.SimpleAudio knifeAudio;

        QuasarAudios.SimpleAudio reloadAudio;
        QuasarAudios.SimpleAudio reloadEndAudio;
        QuasarAudios.PooledAudio emptyMagazineAudio;

        QuasarAudios.SimpleAudio breathInSound;
        QuasarAudios.SimpleAudio breathOutSound;
        QuasarAudios.SimpleAudio heartLoopSound;

        bool wasReloading = false;
        /// <summary>
        /// Timer time when the current reload began, captured on the frame wasReloading turns from
        /// false to true.
        /// </summary>
        long lastReloadTime = 0;
        QuasarElements.Light light;
        bool wasHoldingBreath = false;
        ParticleSystem dustParticles;

        BulletTrailItem bulletTrail;

        /// <summary>
        /// Keeps the reload-end sound from playing on the set-up call in the constructor and on the
        /// call made after a round is prepared.
        /// </summary>
        bool firstWeaponSwitch = true;

        List<Vector3> scenarioCollisions = new List<Vector3>();

        public PlayerItem(Player player)
        {
            this.player = player;

            // The item sits at the player position; DoUpdate only changes its rotation.
            Transform.Translation = GameGlobals.PlayerPosition;
            
            gun = new RenderItem();
            hands = new RenderItem();
            knife = new RenderItem();
            knifeHands = new RenderItem();
            
            addChild(gun);
            gun.addChild(hands);
            
            addChild(knife);
            knife.addChild(knifeHands);

            // The light has zero ambient, so it adds only the diffuse and specular flash set on
            // each shot; it is a child of the gun and is also passed to addLight.
            light = new Quasar.Elements.Light(new Vector3(1, 1, 0));
            light.Transform.Translation = new Vector3(0, 0, -5);
            light.Ambient = Vector3.Zero;
            gun.addChild(light);
            addLight(light);

            muzzleParticle = ParticleSystem.Load("Muzzle");
            // Offset in the gun's local space, placing the flash at the barrel.
            muzzleParticle.Transform.Translation = new Vector3(0, -0.015f, -0.18f);
            gun.addChild(muzzleParticle);

            bulletCaseParticle = ParticleSystem.Load("BulletCaseParticles");
            bulletCaseParticle.Transform.Translation = new Vector3(0.02f, 0f, 0.02f);
            gun.addChild(bulletCaseParticle);

            // Attached to this item rather than the gun, so dust does not sway or kick with the
            // weapon.
            dustParticles = ParticleSystem.Load("Dust");
            addChild(dustParticles);

            knifeAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Guns/Knife"]);

            reloadAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Guns/PistolReload"]);
            reloadEndAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Guns/PistolReloadEnd"]);

            emptyMagazineAudio = new PooledAudio(SoundEffectManager.SoundEffects["Guns/PistolEmpty"], 3);
            bulletCaseAudio = new PooledAudio(SoundEffectManager.SoundEffects["Guns/BulletCaseSound"], 5);

            heartLoopSound = new SimpleAudio(SoundEffectManager.SoundEffects["Heartbeat"]);
            // The heartbeat loops from the start at volume 0; DoUpdate only switches its volume
            // between 0 and 1 and never starts or stops it.
            heartLoopSound.Loop = true;
            heartLoopSound.Volume = 0;
            heartLoopSound.Start();

            breathInSound = new SimpleAudio(SoundEffectManager.SoundEffects["BreathIn"]);
            breathInSound.Volume = 0.5f;

            breathOutSound = new SimpleAudio(SoundEffectManager.SoundEffects["BreathOut"]);
            breathOutSound.Volume = 0.5f;

            // Knife meshes
            knifeHands.addMesh(MeshManager.Meshes["Arms/KnifeHandMesh"]);
            knifeHands.Mesh.Shader = ShaderManager.Shaders["Base2Lights"];
            knifeHands.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Arms/HandTex", true);
            knifeHands.Mesh.Diffuse = Vector3.One;

            // Under the Night setting ambient is multiplied by 14, so 0.3 becomes 4.2.
            ArcadePersistentGameData arcadeData = GameManager.PersistentData as ArcadePersistentGameData;
            knifeHands.Mesh.Ambient = new Vector3(0.3f);
            if (arcadeData.LightSetting == ArcadePersistentGameData.LightSettings.Night)
                knifeHands.Mesh.Ambient *= 14;

            knife.addMesh(MeshManager.Meshes["Guns/Knife"]);
            knife.Mesh.Shader = ShaderManager.Shaders["Base2Lights"];
            knife.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Guns/KnifeTex", true);
            knife.Mesh.Ambient = new Vector3(0.4f); ;
            if (arcadeData.LightSetting == ArcadePersistentGameData.LightSettings.Night)
                knife.Mesh.FirstMaterial.Ambient *= 14;
            knife.Mesh.FirstMaterial.Diffuse = knife.Mesh.FirstMaterial.Specular = Vector3.One;
            knife.Mesh.FirstMaterial.Shininess = 16f;

            knife.Visible = false;

            // Bullet trail
            bulletTrail = new BulletTrailItem(player.Stage);
            // The trail ignores this item's transform because SetPoints receives world positions.
            bulletTrail.Transform.IgnoreParent = true;
            addChild(bulletTrail);

            // Picking data
            Model collisionModel = QuasarGlobal.Engine.ContentManager.Load<Model>("Models/FiringRangeScene/Collision");
            // Fills scenarioCollisions with triangle data taken from the collision model.
            Quasar.Global.Utils.Picking.ExtractTriangles(scenarioCollisions, collisionModel);

            // Creating link to weapon actions
            player.OnWeaponReload += CurrentWeapon_OnWeaponReload;
            player.OnWeaponShoot += CurrentWeapon_OnWeaponShoot;
            player.OnWeaponSwitch += OnWeaponSwitch;
            player.OnWeaponEmptyClick += player_OnWeaponEmptyClick;

            // Loads the meshes and shot sound for the starting weapon; firstWeaponSwitch is still
            // true, so no sound plays.
            OnWeaponSwitch(player.CurrentWeapon);

            player.Stage.OnRoundPrepared += Stage_OnRoundPrepared;
        }

        void player_OnWeaponEmptyClick(Weapon obj)
        {
            emptyMagazineAudio.Start();
        }

        /// <summary>
        /// Reloads the hand mesh, shot sound, gun mesh and camo from names built from the weapon
        /// name, such as "Arms/&lt;Name&gt;HandMesh" and "Guns/&lt;Name&gt;".
        /// </summary>
        void OnWeaponSwitch(Weapon newWeapon)
        {
            if (!firstWeaponSwitch)
                reloadEndAudio.Start();
            firstWeaponSwitch = false;

            string file = "";

            ArcadePersistentGameData arcadeData = GameManager.PersistentData as ArcadePersistentGameData;

            hands.clearMeshes();

            file = player.CurrentWeapon.WeaponData.Name;
            // The previous shot audio is disposed before it is replaced.
            if (shotAudio != null) shotAudio.Dispose();
            shotAudio = new PooledAudio(SoundEffectManager.SoundEffects["Guns/" + player.CurrentWeapon.WeaponData.Name + "Shot"], 5);

            hands.addMesh(MeshManager.Meshes["Arms/" + file + "HandMesh"]);
            hands.Mesh.Shader = ShaderManager.Shaders["Base2Lights"];
            hands.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Arms/HandTex");
            hands.Mesh.Diffuse = Vector3.One;
            hands.Mesh.Ambient = new Vector3(0.3f);
            if (arcadeData.LightSetting == ArcadePersistentGameData.LightSettings.Night)
                hands.Mesh.Ambient *= 14;

            // The gun starts in its Reload pose, so DoUpdate then eases it up into view as a raise
            // motion.
            gun.Transform.Translation = newWeapon.WeaponData.GetWeaponTransform(WeaponTransformState.Reload).Position;
            
            gun.clearMeshes();
            gun.addMesh(MeshManager.Meshes["Guns/" + file]);
                        
            // The camo picks the shader; texture slot 0 is the base, 1 the mask, 2 the camo skin,
            // used only when its name is not empty, and 3 the cubemap.
            ObjectSkin camo = arcadeData.UnlockData.GetWeaponCamo(newWeapon.WeaponData);
            gun.Mesh.Shader = ShaderManager.Shaders[camo.Shader];
            gun.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Guns/" + newWeapon.WeaponData.Name + "Tex");
            gun.Mesh.FirstMaterial.SetTexture(1, TextureManager.LoadTexture("Models/Guns/" + newWeapon.WeaponData.Name + "Mask"));
            if (camo.Texture.Length > 0)
                gun.Mesh.FirstMaterial.SetTexture(2, TextureManager.Textures["Skins/" + camo.Texture]);

            gun.Mesh.FirstMaterial.SetTexture(3, Quasar.Textures.CubeTextureManager.Textures["Cubemap"]);

            gun.Mesh.FirstMaterial.Ambient = new Vector3(0.3f);
            if (arcadeData.LightSetting == ArcadePersistentGameData.LightSettings.Night)
                gun.Mesh.Ambient *= 14;
            gun.Mesh.FirstMaterial.Diffuse = gun.Mesh.FirstMaterial.Specular = Vector3.One;
            gun.Mesh.FirstMaterial.Shininess = 16f;
        }

        /// <summary>
        /// A newly prepared round clears the breath flag and reloads the weapon visuals without the
        /// switch sound.
        /// </summary>
        void Stage_OnRoundPrepared(FiringRange2.Logic.Stage.Stage obj)
        {
            wasHoldingBreath = false;
            firstWeaponSwitch = true;
            OnWeaponSwitch(player.CurrentWeapon);
        }

        void CurrentWeapon_OnWeaponShoot(Weapon obj, Vector3 forward)
        {
            shotAudio.Start();
            // Speed is varied between 0.9 and 1.15 per shot so repeated shots do not sound
            // identical.
            shotAudio.Speed = 1 + GameMath.Random.NextFloat(-0.1f, 0.15f);

            // Ammo left as a fraction of the clip; at 2 of 8, 0.25, the empty-magazine sound also
            // plays on the shot.
            float reloadPercent = (float)player.CurrentWeapon.RemainingBullets / (float)player.CurrentWeapon.ClipSize;
            if (reloadPercent <= 0.25f)
                emptyMagazineAudio.Start();

            // Effects
            muzzleParticle.Burst();

            bulletCaseParticle.Burst();
            // Kicks the gun 0.1 toward +Z; DoUpdate eases it back to its target pose over the next
            // frames.
            gun.Transform.Translation += new Vector3(0, 0, 0.1f);

            bulletCaseAudio.Start();
            bulletCaseAudio.Speed = 1 + GameMath.Random.NextFloat(-0.1f, 0.1f);

            // Flash light
            light.Diffuse = light.Specular = new Vector3(1, 0.5f, 0);

            // Setting up a bullet trail
            Vector3 stageBulletStart = GameGlobals.PlayerPosition + Vector3.Transform(gun.Transform.Translation - new Vector3(0, player.CurrentWeapon.WeaponType == Weapon.WeaponTypes.SniperRifle ? 0.050f : 0.025f, 0), Transform.Rotation);
            // The end is 20 units along the shot direction from the player.
            Vector3 stageBulletPicked = GameGlobals.PlayerPosition + forward * 20;
            bulletTrail.SetPoints(stageBulletStart, stageBulletPicked);
        }

        void CurrentWeapon_OnWeaponReload(Weapon obj)
        {
            reloadAudio.Start();
        }

        protected override void DoUpdate()
        {
            Quaternion rot = Quaternion.CreateFromYawPitchRoll(player.YawPitch.X, player.YawPitch.Y, 0);
            Transform.Rotation = rot;

            // Weapon transform state
            WeaponTransformState state = WeaponTransformState.Standard;

            if (player.State == Player.PlayerState.Ready)
            {
                if (player.CurrentWeapon.State == Weapon.WeaponState.Reloading)
                {
                    if (!wasReloading)
                        lastReloadTime = player.Stage.Timer.TotalTime;

                    // For a ReloadTime of 2000 ms the gun holds the Reload pose for 1800 ms and
                    // ReloadFinished for the last 200 ms.
                    if (player.Stage.Timer.TimeSince(lastReloadTime) < player.CurrentWeapon.WeaponData.Attributes.ReloadTime - 200)
                        state = WeaponTransformState.Reload;
                    else
                        state = WeaponTransformState.ReloadFinished;
                }
                else if (player.IsZoomed)
                    state = WeaponTransformState.Zoom;
            }
            else
                state = WeaponTransformState.Reload;

            // Outside active play, while a round starts, ends or the stage is finished, the gun
            // always stays lowered.
            if (player.Stage.StageState == StageState.RoundEnded || player.Stage.IsFinished || player.Stage.StageState == StageState.RoundStarting)
                state = WeaponTransformState.Reload;

            // Set after the check above, so the next frame can detect a new reload.
            wasReloading = player.CurrentWeapon.State == Weapon.WeaponState.Reloading;
            
            // Apply positions and rotations
            gun.Transform.Translation = Vector3.Lerp(gun.Transform.Translation, Vector3.Multiply(player.CurrentWeapon.WeaponData.GetWeaponTransform(state).Position, new Vector3(1, player.State == Player.PlayerState.Knifing ? 2 : 1, 1)), state == WeaponTransformState.Zoom ? 0.35f : 0.2f);

            float rotDiffX = player.YawPitch.X - lastYawPitch.X;
            float rotDiffY = player.YawPitch.Y - lastYawPitch.Y;
            float rotDiffZ = rotDiffX;

            // Sensitivity
            float sensitivity = 1 + Player.Sensitivity * 5;
            if (player.IsZoomed)
                sensitivity *= 2;

            rotDiffX /= sensitivity;
            rotDiffY /= sensitivity;
            // Roll equal to the yaw delta is added only when zoomed.
            rotDiffZ = player.IsZoomed ? rotDiffX : 0;
            // Sway is applied to the current rotation, then 15% of the way back toward the target
            // rotation, so it dies out once the view stops moving.
            gun.Transform.Rotation = Quaternion.Lerp(gun.Transform.Rotation * Quaternion.CreateFromYawPitchRoll(rotDiffX, rotDiffY, rotDiffZ), player.CurrentWeapon.WeaponData.GetWeaponTransform(state).Rotation, 0.15f);
            lastYawPitch = player.YawPitch;

            light.Diffuse = light.Specular = Vector3.Lerp(light.Diffuse, Vector3.Zero, 0.1f);

            // Entering ReloadFinished cuts the reload sound and plays its ending.
            if (state == WeaponTransformState.ReloadFinished && state != lastWeaponState)
            {
                reloadAudio.Stop();
                reloadEndAudio.Start();
            }

            // Breath and heartbeat sounds
            if (player.Stage.IsInPlayableState)
            {
                // Breath sounds play only for sniper rifles, and only on the frame the hold starts
                // or ends.
                if (player.CurrentWeapon.WeaponType == Weapon.WeaponTypes.SniperRifle)
                {
                    if (player.IsHoldingBreath)
                    {
                        if (!wasHoldingBreath)
                            breathInSound.Start();
                    }
                    else if (wasHoldingBreath)
                        breathOutSound.Start();
                }

                // Because && binds tighter than ||, the heartbeat plays while the player holds
                // breath, or when the round time left is above 0 and at most 5000 ms.
                if (player.IsHoldingBreath || player.Stage.TargetManager.RoundTimeleft <= 5000 && player.Stage.TargetManager.RoundTimeleft > 0)
                    heartLoopSound.Volume = 1;
                else
                    heartLoopSound.Volume = 0;
            }
            else
                heartLoopSound.Volume = 0;

            // Updated even outside playable states, so a breath held during a pause does not
            // trigger a sound afterwards.
            wasHoldingBreath = player.IsHoldingBreath;
            
            lastWeaponState = state;

            // Knife position and visibility
            if (player.State == Player.PlayerState.Knifing)
            {
                // The knife sound plays only on the first frame the knife appears.
                if (!knife.Visible)
                    knifeAudio.Start();

                knife.Visible = true;
                // Progress reaches 1 after 350 / 1.6, about 219 ms; the 1.5 power eases it in, so
                // halfway in time gives about 0.35.
                float stabTime = GameMath.Clamp(0, 1, 1.6f * player.Stage.Timer.TimeSince(player.KnifeTime) / 350f);
                stabTime = (float)Math.Pow(stabTime, 1.5f);
                knife.Transform.Translation = Vector3.Lerp(new Vector3(-0.4f, -0.22f, -0.25f), new Vector3(0.2f, -0.1f, -0.25f), stabTime);
                knife.Transform.Rotation = Quaternion.Lerp(Quaternion.CreateFromYawPitchRoll(-0.1f, -0.05f, 0.2f), Quaternion.CreateFromYawPitchRoll(-1.1f, 0.3f, -0.6f), stabTime);
            }
            else
                knife.Visible = false;

            // The gun is hidden once a sniper's zoom is at least 95% complete.
            if (player.CurrentWeapon.IsSniper && player.IsZoomed && player.ZoomProgress >= 0.95)
                gun.Visible = false;
            else
                gun.Visible = true;

            base.DoUpdate();
        }

        /// <summary>
        /// Unhooks every handler first, so the player and stage stop calling into this item, then
        /// disposes the sounds and sets each to null so a second call skips them.
        /// </summary>
        public override void Dispose()
        {
            // Unregister actions
            player.OnWeaponReload -= CurrentWeapon_OnWeaponReload;
            player.OnWeaponShoot -= CurrentWeapon_OnWeaponShoot;
            player.OnWeaponSwitch -= OnWeaponSwitch;
            player.OnWeaponEmptyClick -= player_OnWeaponEmptyClick;
            player.Stage.OnRoundPrepared -= Stage_OnRoundPrepared;

            if (breathOutSound != null) { breathOutSound.Dispose(); breathOutSound = null; }
            if (breathInSound != null) { breathInSound.Dispose(); breathInSound = null; }
            if (heartLoopSound != null) { heartLoopSound.Dispose(); heartLoopSound = null; }
            if (knifeAudio != null) { knifeAudio.Dispose(); knifeAudio = null; }
            if (bulletCaseAudio != null) { bulletCaseAudio.Dispose(); bulletCaseAudio = null; }
            if (reloadAudio != null) { reloadAudio.Dispose(); reloadAudio = null; }
            if (reloadEndAudio != null) { reloadEndAudio.Dispose(); reloadEndAudio = null; }
            if (shotAudio != null) { shotAudio.Dispose(); shotAudio = null; }
            if (emptyMagazineAudio != null) { emptyMagazineAudio.Dispose(); emptyMagazineAudio = null; }

            base.Dispose();
        }
    }
}
