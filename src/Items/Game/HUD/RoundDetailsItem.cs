/*
 * Shows a panel before each round with the round number, the weapon class image and the goal
 * score, then hands control back through the OnConfirm event. The constructor builds a fixed
 * nested layout once and keeps the meshes whose content changes. Show refills those meshes from
 * the stage's TargetManager and records when it was shown. DoUpdate eases the panel's scale down
 * to normal size. In multiplayer arcade sessions it confirms by itself after a fixed delay;
 * otherwise it reveals an OK prompt after a shorter delay and waits for menu input. The panel
 * starts hidden, so Show must be called before it appears.
 */
using System;
using System.Linq;
using System.Text;
using FiringRange2.Logic.Stage;
using FiringRange2.Logic.Mode.Arcade;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using static Quasar.Global.Layout2D;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.GameUtils.Meshes;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Logic.Mode;


using Quasar;
using Quasar.Elements.Cameras;
using Quasar.Global;
using Quasar.Input;
using Quasar.Audios;
using Quasar.Textures;
using Quasar.Language;

namespace FiringRange2.Items.Game.HUD
{
    class RoundDetailsItem : RenderItem
    {
        /// <summary>
        /// Raised from DoUpdate when the panel is dismissed, either by the multiplayer timeout or
        /// by the player's OK input.
        /// </summary>
        event Action onConfirm;
        public event Action OnConfirm { add { onConfirm += value; } remove { onConfirm -= value; } }

        /// <summary>
        /// Source of the round index, goal score and weapon type, read again on every Show.
        /// </summary>
        private Stage stage;

        /// <summary>
        /// These are kept as fields because Show rewrites their text or texture; the other labels
        /// are set once in the constructor.
        /// </summary>
        private TextBoxMesh roundText;
        private Sized2DRectangleMesh weapon;
        private TextBoxMesh goalScore;

        /// <summary>
        /// The OK prompt sits in its own child item so it can stay hidden until the single-player
        /// delay has passed.
        /// </summary>
        private RenderItem buttons;

        private SimpleAudio appearSound;

        public RoundDetailsItem(Stage stage)
        {
            this.stage = stage;
            // The panel covers 60% of the pseudo back buffer in each dimension; for example, a
            // 1280x720 buffer gives a 768x432 panel.
            var backLayout = new LayoutData(new Vector2(Camera2D.PseudoBackBufferWidth * 0.60f, Camera2D.PseudoBackBufferHeight * 0.60f));
            HUDRectangle back = new HUDRectangle(backLayout);
            this.addMesh(back);

            LayoutData detailLayout;
            Quasar.Global.Layout2D.InsideBorderLayout(backLayout, 15, out detailLayout);

            LayoutData buttonsLayout, remainLayout;
            // Splits the bordered area into a 40-unit strip for the OK prompt and the remaining
            // area for the round details.
            Quasar.Global.Layout2D.VerticalFloatFixedLayout(detailLayout, 40, 0, out buttonsLayout, out remainLayout);

            LayoutData remainInside;
            Quasar.Global.Layout2D.InsideBorderLayout(remainLayout, 15, out remainInside);

            LayoutData shortDescriptions, weaponLayout;
            // Reserves an 80-unit band for the round title and leaves the rest for the two detail
            // boxes.
            Quasar.Global.Layout2D.VerticalFixedFloatLayout(remainInside, 80, 0, out shortDescriptions, out weaponLayout);

            LayoutData detail1, detail2;
            // The same grid arguments are used with indices 0 and 1 to get two cells: the first
            // holds the weapon and the second holds the goal score.
            Quasar.Global.Layout2D.GridLayout(weaponLayout, 2, 1, 20, 0, out detail1);
            Quasar.Global.Layout2D.GridLayout(weaponLayout, 2, 1, 20, 1, out detail2);

            // Both cells are fitted to a 1.5 aspect ratio before insetting, so the two detail
            // frames added below have the same proportions.
            Quasar.Global.Layout2D.KeepAspectRatio(detail1, 1.5f, out detail1);
            Quasar.Global.Layout2D.KeepAspectRatio(detail2, 1.5f, out detail2);

            LayoutData detail1Inside, detail2Inside;
            Quasar.Global.Layout2D.InsideBorderLayout(detail1, 15, out detail1Inside);
            Quasar.Global.Layout2D.InsideBorderLayout(detail2, 15, out detail2Inside);

            LayoutData detail1Text, detail2Text, detail1Remain;
            // Each cell reserves a 60-unit band for its label, and the rest holds the weapon image
            // or the score value.
            Quasar.Global.Layout2D.VerticalFixedFloatLayout(detail1Inside, 60, 0, out detail1Text, out detail1Remain);
            LayoutData detail2Remain;
            Quasar.Global.Layout2D.VerticalFixedFloatLayout(detail2Inside, 60, 0, out detail2Text, out detail2Remain);

            // The weapon image area gets a full 15-unit border, while the score area only gets a
            // 10-unit horizontal inset.
            Quasar.Global.Layout2D.InsideBorderLayout(detail1Remain, 15, out detail1Remain);

            Quasar.Global.Layout2D.InsideHorizontalBorderLayout(detail2Remain, 10, out detail2Remain);
            Quasar.Global.Layout2D.InsideHorizontalBorderLayout(buttonsLayout, 10, out buttonsLayout);

            // This frame uses remainLayout from before its inner border, so it surrounds the
            // padded title and both detail boxes.
            HUDDetailRectangle shortDescDetails = new HUDDetailRectangle(remainLayout);
            this.addMesh(shortDescDetails);
            HUDDetailRectangle weaponDetails = new HUDDetailRectangle(detail1);
            this.addMesh(weaponDetails);
            HUDDetailRectangle scoreDetails = new HUDDetailRectangle(detail2);
            this.addMesh(scoreDetails);

            // This text is replaced in Show with the translated word and the round number.
            this.roundText = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, shortDescriptions, 1, VerticalAlignment.Center), 50, true);
            roundText.Text = "ROUND";
            roundText.Diffuse = GameTemplate.TitleColor;
            this.addMesh(roundText);

            TextBoxMesh weaponDetail = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, detail1Text, 0.8f, VerticalAlignment.Center), 100, false);
            weaponDetail.Text = "WEAPON_CLASS".Translate();
            weaponDetail.Diffuse = GameTemplate.TitleColor;
            this.addMesh(weaponDetail);

            TextBoxMesh scoreDetail = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, detail2Text, 0.8f, VerticalAlignment.Center), 100, false);
            scoreDetail.Text = "GOAL_SCORE".Translate();
            scoreDetail.Diffuse = GameTemplate.TitleColor;
            this.addMesh(scoreDetail);
            
            // Stays empty until Show writes the goal score into it.
            goalScore = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, detail2Remain, 1, VerticalAlignment.Center), 40, true);
            this.addMesh(goalScore);

            TextBoxMesh button = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Center, buttonsLayout, 1f, VerticalAlignment.Center), 50, false);
            // The prompt joins the glyph for the OK menu input with the translated label.
            button.Text = InputManager.GetInputGlyph(InputManager.MenuInputCodes.Ok) + " " + "OK".Translate();
            buttons = new RenderItem(button);
            buttons.Visible = false;
            this.addChild(buttons);

            // The aspect fit is applied after the label and frame layouts were taken from this
            // area, so it only shapes the weapon picture. The pistol texture is shown until Show
            // picks one for the stage's weapon type.
            Quasar.Global.Layout2D.KeepAspectRatio(detail1Remain, 1.5f, out detail1Remain);
            weapon = new Sized2DRectangleMesh(detail1Remain, TextureManager.Textures["Weapon_Pistol"]);
            this.addMesh(weapon);

            // Created once, played on each Show, and released in Dispose.
            appearSound = new SimpleAudio(SoundEffectManager.SoundEffects["WindowAppearSound"]);

            // Hidden until Show; while hidden, DoUpdate only runs the base update.
            this.Visible = false;
        }

        public void Show()
        {
            appearSound.Start();

            // Starting at 1.1 gives the pop-in effect, because DoUpdate eases the scale back
            // towards 1.
            this.Transform.Scale = new Vector3(1.1f);
            this.Visible = true;
            // Reset on every showing so the OK prompt waits out the delay again.
            buttons.Visible = false;

            // Setting Length to 0 clears the builder in place before new text is appended.
            roundText.StringBuilder.Length = 0;
            roundText.StringBuilder.Append("ROUND".Translate());
            roundText.StringBuilder.Append(' ');
            // The shown number is CurrentRound + 1, so a CurrentRound of 0 is displayed as round
            // 1.
            roundText.StringBuilder.AppendNumber(stage.TargetManager.CurrentRound + 1);

            goalScore.StringBuilder.Length = 0;
            // Formatted with AppendNumber's IncludeSign option.
            goalScore.StringBuilder.AppendNumber(stage.TargetManager.RoundTargetScore, AppendNumberOptions.IncludeSign);

            // Baseline for both the multiplayer auto-confirm delay and the single-player prompt
            // delay.
            showTime = Timer.DefaultTimer.TotalTime;
            switch (stage.TargetManager.WeaponType)
            {
                case Weapon.WeaponTypes.AssaultRifle:
                    weapon.Texture = TextureManager.Textures["Weapon_AssaultRifle"];
                    break;
                case Weapon.WeaponTypes.Pistol:
                    weapon.Texture = TextureManager.Textures["Weapon_Pistol"];
                    break;
                case Weapon.WeaponTypes.SMG:
                    weapon.Texture = TextureManager.Textures["Weapon_SMG"];
                    break;
                case Weapon.WeaponTypes.SniperRifle:
                    weapon.Texture = TextureManager.Textures["Weapon_SniperRifle"];
                    break;
                // Any other weapon type keeps whichever texture was set before.
                default:
                    break;
            }
        }

        /// <summary>
        /// Default-timer total time at the last Show; DoUpdate compares the time since then with
        /// 3000 and 1000.
        /// </summary>
        long showTime;

        protected override void DoUpdate()
        {
            if (this.Visible)
            {
                // The lerp factor is frame time times 8, which gives an exponential ease. At 60
                // fps the factor is about 0.133, so a scale of 1.1 becomes about 1.087 after the
                // first frame.
                this.Transform.Scale = Vector3.Lerp(this.Transform.Scale, Vector3.One, Timer.DefaultTimer.LastIntervalSeconds * 8);

                // The as-cast gives null for any other persistent data type, so this panel depends
                // on arcade data being set.
                ArcadePersistentGameData data = GameManager.PersistentData as ArcadePersistentGameData;
                if (data.IsMultiplayer)
                {
                    // Multiplayer reads no input; each peer dismisses the panel once more than
                    // 3000 has passed on the default timer.
                    if (Timer.DefaultTimer.TimeSince(showTime) > 3000)
                    {
                        // Here the handlers run before Visible is cleared, whereas the
                        // single-player branch hides the panel first. A handler that calls Show
                        // therefore leaves the panel visible only in the single-player path.
                        if (onConfirm != null) onConfirm();
                        this.Visible = false;
                    }
                }
                else
                {
                    if (Timer.DefaultTimer.TimeSince(showTime) > 1000)
                    {
                        // The prompt appears after 1000, and input is only read from then on, so a
                        // press made before that is not acted on.
                        buttons.Visible = true;

                        if (InputManager.MenuInteract())
                        {
                            this.Visible = false;
                            if (onConfirm != null) onConfirm();
                        }
                    }
                }
            }
            // The base update runs whether or not the panel is visible, after this item's own
            // logic.
            base.DoUpdate();
        }

        public override void Dispose()
        {
            // The null check plus the reset to null stop a second Dispose call from disposing the
            // sound again.
            if (appearSound != null)
            {
                appearSound.Dispose();
                appearSound = null;
            }
            base.Dispose();
        }
    }
}
