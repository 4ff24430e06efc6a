/*
 * Draws a four-armed crosshair around its origin. The arms spread out with the player's shot
 * offset and turning speed, and fade out while the player is zoomed, reloading or holding a sniper
 * weapon. The constructor builds the four arms once. DoUpdate reads the stage's player every
 * frame, eases a turning factor and each arm's alpha toward their targets, and repositions the
 * arms at the distance derived from those values.
 */
using Quasar;
using Microsoft.Xna.Framework;
using Quasar.Textures;
using Quasar.GameUtils.Game;
using Quasar.Meshes;
using Quasar.Global;
using FiringRange2.Logic.Stage;
using static FiringRange2.Logic.Stage.Weapon;

namespace FiringRange2.Items.Game
{
    /// <summary>
    /// Displays the reticle of the game.
    /// </summary>
    class ReticleItem : RenderItem
    {
        /// <summary>
        /// The stage the reticle belongs to.
        /// </summary>
        Stage stage;
        /// <summary>
        /// The amount reticle is spaced more, during movement of the player.
        /// </summary>
        float movingEffect;

        /// <summary>
        /// The 4 rectangles of the reticle.
        /// </summary>
        RenderItem[] rectangles = new RenderItem[4];                        

        public ReticleItem(Stage stage)
        {
            this.stage = stage;

            /* Create rectangles */
            for (int i = 0; i < 4; i++)
            {
                // All four arms share the Crosshair texture and the 8 by 4 size. They start 16
                // units right, up (negative y), left and down, and are rotated by pi, pi/2, none
                // and 3pi/2 according to their side.
                BorderedRectangle rect = new BorderedRectangle(TextureManager.Textures["Crosshair"],
                    new Vector2(8, 4), new float[] { 1, 1, 1, 1 });
                rectangles[i] = new RenderItem(rect);
                switch (i)
                {
                    case 0:
                        rectangles[i].Transform.Translation = new Vector3(16, 0, 0);
                        rectangles[i].Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.Pi);
                        break;
                    case 1:
                        rectangles[i].Transform.Translation = new Vector3(0, -16, 0);
                        rectangles[i].Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.PiOver2);
                        break;
                    case 2:
                        rectangles[i].Transform.Translation = new Vector3(-16, 0, 0);
                        break;
                    case 3:
                        rectangles[i].Transform.Translation = new Vector3(0, 16, 0);
                        rectangles[i].Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, 1.5f * MathHelper.Pi);
                        break;
                }
                addChild(rectangles[i]);                
            }
        }

        protected override void DoUpdate()
        {
            float newAlpha = 1f;
            // The target alpha starts at 1 and drops to 0 if any of the three hiding conditions
            // holds.
            if (stage.Player.IsZoomed || stage.Player.CurrentWeapon.State == WeaponState.Reloading)
                newAlpha = 0f;
            if (stage.Player.CurrentWeapon.IsSniper)
                newAlpha = 0f;

            float move = 0;
            // Turning at 0.1 or slower counts as standing still. Faster turning is clamped between
            // 0 and 1, and movingEffect eases toward it with factor 0.85, so the spread grows and
            // shrinks smoothly.
            if (stage.Player.RotateSpeed.Length() > 0.1f)
                move = GameMath.Clamp(0, 1, stage.Player.RotateSpeed.Length());
            movingEffect = GameMath.Damping(movingEffect, move, 0.85f);
            
            // Example: a shoot offset of 0.01 and a movingEffect of 0.5 give 16 + 6 + 6 = 28 units
            // from the centre. Multiplying by arm 0's alpha, which is read before this frame's
            // easing, pulls the arms into the centre as they fade, down to 0 at alpha 0.
            float length = 16 + stage.Player.CurrentShootOffset * 600 + movingEffect * 12;
            length *= rectangles[0].Alpha;
            for (int i = 0; i < 4; i++)
            {
                // Each arm eases toward the target alpha instead of switching to it, so a fade in
                // or out takes several updates.
                rectangles[i].Alpha = GameMath.Damping(rectangles[i].Alpha, newAlpha, 0.85f);

                switch (i)
                {
                    case 0:
                        rectangles[i].Transform.Translation = new Vector3(length, 0, 0);
                        break;
                    case 1:
                        rectangles[i].Transform.Translation = new Vector3(0, -length, 0);
                        break;
                    case 2:
                        rectangles[i].Transform.Translation = new Vector3(-length, 0, 0);
                        break;
                    case 3:
                        rectangles[i].Transform.Translation = new Vector3(0, length, 0);
                        break;
                }
            }


            base.DoUpdate();
        }
    }
}
