/*
 * Builds the first-person view each update: it aims from GameGlobals.PlayerPosition along the
 * player's yaw and pitch, narrows the field of view by the zoom factor and, while the player is
 * knifing, tilts the up vector and widens the view in a short pulse. It then hands the finished
 * matrices to the base camera update.
 */
using System;
using Quasar.Elements;
using Quasar;
using Microsoft.Xna.Framework;
using FiringRange2.Logic.Stage;
using FiringRange2.Logic;
using Quasar.Global;
using Microsoft.Xna.Framework.Input;
using IPoint = Quasar.Global.IPoint;
using QuasarElements = Quasar.Elements;
using QuasarRender = Quasar.Render;
using QuasarMeshes = Quasar.Meshes;
using QuasarGlobal = Quasar.Global;
using QuasarAudios = Quasar.Audios;

namespace FiringRange2.Items.Game
{
    class GameCamera: QuasarElements.Camera
    {
        Stage stage;

        public GameCamera(Stage stage) : base()
        {
            this.stage = stage;
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, QuasarGlobal.Engine.AspectRatio, 0.01f, 10000f);
        }

        protected override void DoUpdate()
        {
            // Rotating Vector3.Forward by yaw and pitch, with roll fixed at zero, gives a unit
            // view direction; adding it to the player position gives the look-at target.
            Vector3 lookAt = Vector3.Transform(Vector3.Forward, Quaternion.CreateFromYawPitchRoll(stage.Player.YawPitch.X, stage.Player.YawPitch.Y, 0));
            // Zoom divides the base angle, so a ZoomFactor of 2 gives PiOver4 / 2, a view half as
            // wide.
            float fov = (MathHelper.PiOver4) / stage.Player.ZoomFactor;

            Vector3 cameraUp = new Vector3(0, 1, 0);

            // Knife camera effects
            if (stage.Player.State == Player.PlayerState.Knifing)
            {
                // Progress runs from 0 to 1 over 350 / 1.3, about 269 ms after KnifeTime, and is
                // clamped there afterwards.
                float stabTime = GameMath.Clamp(0, 1, 1.3f * stage.Timer.TimeSince(stage.Player.KnifeTime) / 350f);
                // The sine turns that ramp into a pulse that rises from 0 to 1 at about 135 ms and
                // returns to 0 at the end.
                stabTime = (float)Math.Sin(Math.PI * stabTime);
                cameraUp.X = -0.25f * stabTime;
                // At the peak the up vector leans -0.25 on X and the field of view is 5% wider.
                fov *= GameMath.Interpolate(1, 1.05f, stabTime);
            }

            projection = Matrix.CreatePerspectiveFieldOfView(fov, QuasarGlobal.Engine.AspectRatio, 0.1f, 10000f);
            cameraTransform.Matrix = Matrix.CreateLookAt(GameGlobals.PlayerPosition, GameGlobals.PlayerPosition + lookAt, cameraUp);
            base.DoUpdate();
        }
    }
}
