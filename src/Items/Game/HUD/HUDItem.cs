/*
 * Shows the in-game HUD for a stage: the current weapon's clip count as text, a clip graphic whose
 * inner fill shrinks as bullets are used, a blinking reload prompt, and two voice cues. The
 * constructor builds the meshes and subscribes to the player's shoot and weapon-switch events.
 * Those handlers only raise the showReloadMsg flag. DoUpdate runs every frame: it reads the stage,
 * timer and weapon state, rewrites the text, resizes the fill, picks the tint, and decides what is
 * visible and which sounds start. Dispose removes both event handlers and releases the sounds
 * before calling the base Dispose.
 */
namespace FiringRange2.Items.Game.HUD
{
    using Microsoft.Xna.Framework;
    using Quasar;
    using Quasar.Audios;
    using Quasar.Elements;
    using Quasar.Global;
    using Quasar.Language;
    using Quasar.Meshes.Text;
    using FiringRange2.Logic.Stage;
    using FiringRange2.Template;
    using Quasar.Elements.Cameras;
    using Quasar.Textures;
    using Quasar.Meshes;

    /// <summary>
    /// Information about current stage
    /// </summary>
    class HUDItem : RenderItem
    {
        /// <summary>
        /// Source of all per-frame state: the player and current weapon, the playable flag,
        /// multiplayer mode and the target manager's round timer and scores.
        /// </summary>
        private Stage stage;

        Audio reloadSound;
        Audio hurryUpSound;
        /// <summary>
        /// This flag and the next are one-shot latches. A sound starts only while its latch is
        /// true, the latch is cleared right after, and it is re-armed only when the triggering
        /// condition goes away. This stops the voice from restarting every frame.
        /// </summary>
        bool reloadSoundEnabled = true;
        bool hurryUpSoundEnabled = true;
        RenderItem reloadItem;
        /// <summary>
        /// Raised by the event handlers when the weapon is empty. DoUpdate clears it once the
        /// weapon has bullets again or is reloading.
        /// </summary>
        bool showReloadMsg;
        TextMesh clip;
        Sized2DRectangleMesh clipTex;
        Sized2DRectangleMesh clipInteriorTex;

        /// <summary>
        /// Constructor
        /// </summary>
        public HUDItem(Stage stage)
        {
            this.stage = stage;

            // Reload
            TextMesh reload = new TextMesh(BitmapFontManager.Fonts["Title"], new TextDrawProperties(Vector2.Zero, HorizontalAlignment.Center), 16);
            reload.Text = LanguageExtender.Translate("RELOAD");
            reload.Diffuse = new Vector3(0.85f, 0, 0);

            this.reloadItem = new RenderItem(reload);
            this.reloadItem.Transform.Translation = new Vector3(0f, 10f, 0f);
            // Starts hidden; DoUpdate sets its visibility every frame while the prompt is active.
            this.reloadItem.Visible = false;
            this.addChild(this.reloadItem);

            // Clip indicator
            this.clip = new TextMesh(ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 15.0f,
                -Camera2D.PseudoBackBufferHeight * 0.45f + 30.0f), HorizontalAlignment.Right), 16, true);

            this.addMesh(this.clip);

            // The frame and the interior share the same size and anchor, 190 units left of the
            // clip text's anchor and 5 below it, so the interior draws over the frame until
            // DoUpdate resizes it.
            this.clipTex = new Sized2DRectangleMesh(new Vector2(32, 64), new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 15.0f - 190.0f,
                -Camera2D.PseudoBackBufferHeight * 0.45f + 30.0f - 5.0f), TextureManager.Textures["HUD/Clip"]);

            this.addMesh(this.clipTex);

            this.clipInteriorTex = new Sized2DRectangleMesh(new Vector2(32, 64), new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 15.0f - 190.0f,
                -Camera2D.PseudoBackBufferHeight * 0.45f + 30.0f - 5.0f), TextureManager.Textures["HUD/ClipInterior"]);

            this.addMesh(this.clipInteriorTex);

            // Sounds
            this.reloadSound = new SimpleAudio(Quasar.Audios.SoundEffectManager.SoundEffects["Voices/Reload"]);
            this.hurryUpSound = new SimpleAudio(Quasar.Audios.SoundEffectManager.SoundEffects["Voices/HurryUp"]);

            // Events for reloading
            this.stage.Player.OnWeaponShoot += this.CurrentWeapon_OnWeaponShoot;
            // Both handlers must be removed in Dispose; otherwise the player would keep this item
            // reachable after the stage ends.
            this.stage.Player.OnWeaponSwitch += Player_OnWeaponSwitch;
        }

        /// <summary>
        /// Only ever sets the flag, and only when the clip is empty; clearing it is left to
        /// DoUpdate.
        /// </summary>
        private void Player_OnWeaponSwitch(Weapon obj)
        {
            if(obj.RemainingBullets <= 0)
            {
                this.showReloadMsg = true;
            }
        }

        /// <summary>
        /// Firing the last bullet triggers the same empty-clip check as switching to an empty
        /// weapon.
        /// </summary>
        private void CurrentWeapon_OnWeaponShoot(Weapon obj, Vector3 forward)
        {
            // Event inheritance
            this.Player_OnWeaponSwitch(obj);
        }

        public override void Dispose()
        {
            this.stage.Player.OnWeaponShoot -= this.CurrentWeapon_OnWeaponShoot;
            this.stage.Player.OnWeaponSwitch -= this.Player_OnWeaponSwitch;

            // The null checks and resets make a second Dispose call skip the sound cleanup.
            if(this.reloadSound != null)
            {
                this.reloadSound.Dispose();
                this.reloadSound = null;
            }

            if(this.hurryUpSound != null)
            {
                this.hurryUpSound.Dispose();
                this.hurryUpSound = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Update function
        /// </summary>
        protected override void DoUpdate()
        {
            // Outside a playable state all HUD logic is skipped, so both sound latches keep their
            // values until play resumes.
            this.Visible = this.stage.IsInPlayableState;

            if(this.Visible)
            {
                // Ceiling division of RoundTimeleft by 1000: 10001 gives 11, 10000 gives 10 and 1
                // gives 1, so the warning fires as soon as the counter reaches 10000 or less.
                int timeLeft = (this.stage.TargetManager.RoundTimeleft + 999) / 1000;

                if(timeLeft <= 10)
                {
                    if(this.hurryUpSoundEnabled)
                    {
                        // The latch is cleared even when the sound is skipped, so a single-player
                        // round already at its target score stays silent for the rest of the
                        // countdown. It re-arms when timeLeft goes back above 10.
                        if(this.stage.IsMultiplayer || this.stage.TargetManager.RoundScore < this.stage.TargetManager.RoundTargetScore)
                        {
                            this.hurryUpSound.Start();
                        }

                        this.hurryUpSoundEnabled = false;
                    }
                }
                else
                {
                    this.hurryUpSoundEnabled = true;
                }

                int clipSize = this.stage.Player.CurrentWeapon.ClipSize;
                int bulletsInClip = this.stage.Player.CurrentWeapon.RemainingBullets;

                // Setting Length to 0 reuses the mesh's builder instead of allocating a new string
                // each frame.
                this.clip.StringBuilder.Length = 0;
                this.clip.StringBuilder.AppendNumber(bulletsInClip, 2, AppendNumberOptions.ReserveSpaceForSign);
                this.clip.StringBuilder.Append("/");
                this.clip.StringBuilder.AppendNumber(clipSize, 2, AppendNumberOptions.ReserveSpaceForSign);

                float percentage = (float)bulletsInClip / (float)clipSize;

                float renderedPercentage = GameMath.Interpolate(percentage, 0.5f, 0.2f);

                // With drawn fill r, the interior shows the bottom r of its texture (UV min y = 1
                // - r) and is 64*r tall. It then moves down by half the lost height, 32*(1 - r).
                // For r = 0.5 that is height 32, UV min 0.5 and a 16-unit drop.
                this.clipInteriorTex.UVMinValue = new Vector2(0.0f, 1.0f - renderedPercentage);
                this.clipInteriorTex.Size = new Vector2(32, 64 * renderedPercentage);
                this.clipInteriorTex.Offset = new Vector2(this.clipInteriorTex.Offset.X, -Camera2D.PseudoBackBufferHeight * 0.45f + 30.0f - 5.0f - (32 * (1.0f - renderedPercentage)));

                // At or below a quarter full, the text, frame and fill are tinted Vector3.UnitX
                // (red only); otherwise they are white. For example, 3 of 12 bullets gives 0.25
                // and turns red.
                if(percentage <= 0.25f)
                {
                    this.clip.Diffuse = this.clipTex.Diffuse = this.clipInteriorTex.Diffuse = Vector3.UnitX;
                }
                else
                {
                    this.clip.Diffuse = this.clipTex.Diffuse = this.clipInteriorTex.Diffuse = Vector3.One;
                }

                // The prompt ends as soon as a reload starts, not only when bullets are back.
                if(bulletsInClip > 0 || this.stage.Player.CurrentWeapon.State == Weapon.WeaponState.Reloading)
                {
                    this.showReloadMsg = false;
                }

                if(!this.showReloadMsg)
                {
                    this.reloadItem.Visible = false;
                    this.reloadSoundEnabled = true;
                }
                else
                {
                    // The reload voice starts once each time the prompt appears; the latch re-arms
                    // only after the prompt is cleared.
                    if(this.reloadSoundEnabled)
                    {
                        this.reloadSound.Start();
                    }

                    this.reloadSoundEnabled = false;

                    // The truncated value of seconds times 9 changes every 1/9 s, and odd values
                    // show the text. At t = 1.00 it is 9 (shown); at t = 1.12 it is 10 (hidden).
                    if((int)(Timer.DefaultTimer.TotalTimeSeconds * 9.0f) % 2 != 0)
                    {
                        this.reloadItem.Visible = true;
                    }
                    else
                    {
                        this.reloadItem.Visible = false;
                    }
                }
            }

            // Runs even when the HUD is hidden, so the base update always happens.
            base.DoUpdate();
        }
    }
}
