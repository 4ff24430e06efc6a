/*
 * Shows one weapon model on a turntable. The constructor sets up a light and a camera aimed at the
 * origin. Update(weaponId, skinId) swaps the mesh and skin, then scales and recenters it. The
 * per-frame Update then spins it around Y.
 */
using FiringRange2.Items.Menu;
using FiringRange2.Logic;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Elements;
using Quasar.Elements.Cameras;
using Quasar.Global;

namespace FiringRange2.Scenes
{
	class WeaponSkinScene : Scene
	{
		private Light light;
		private LookAtCamera camera;

		private float aspect;
		private RenderItem weaponItem;
		/// <summary>
		/// weaponItem holds position and rotation; its child weaponPivot holds the scale and the
		/// offset that moves the mesh center near the origin.
		/// </summary>
		private RenderItem weaponPivot;

		private WeaponDetailItem detailItem;

		private bool rotate = true;

		public WeaponSkinScene(Vector2 size)
		{
			light = new Light(Vector3.One);
			light.Ambient = new Vector3(0.5f);
			light.Transform.Translation = new Vector3(0f, 10.25f, -5f);
			light.UpdateRotationFromTranslation();
			addLight(light);

			camera = new LookAtCamera(new Vector3(0f, 0f, -0.575f), new Vector3(0f, 0f, 0f));
			aspect = size.X / (float)size.Y;
			camera.SetViewportSize(aspect, MathHelper.ToRadians(30f));
			Camera = camera;
			Add(camera);

			weaponItem = new RenderItem();
			weaponPivot = new RenderItem();
			weaponItem.addChild(weaponPivot);

			detailItem = new WeaponDetailItem();
			weaponPivot.addChild(detailItem);
			Add(weaponItem);
		}

		public void Update(string weaponId, string skinId)
		{
			detailItem.SwitchWeapon(weaponId, skinId);
			var details = SkinManager.GetWeapon(weaponId);

			// Scales the mesh so its bounding radius comes to about 0.175, kept between 0.48 and
			// 1.4, e.g. radius 0.25 gives 0.7.
			float scale = GameMath.Clamp(0.48f, 1.4f, 0.175f / detailItem.Mesh.BoundingSphere.Radius);
			weaponPivot.Transform.Translation = -detailItem.Mesh.BoundingSphere.Center * (new Vector3(scale, 0.42f * scale, scale)) + new Vector3(0f, 0f, 0f);
			weaponItem.Transform.Translation = new Vector3(0f, 0.05f, 0f);

			weaponPivot.Transform.Scale = new Vector3(scale);
			weaponItem.Transform.Scale = Vector3.One;

			rotate = true;

			Update();
		}

		public override void Update()
		{
			if (rotate)
			{
				// The angle grows 0.5 radians per second of total time, one turn in about 12.6
				// seconds.
				weaponItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, 0.5f * Timer.DefaultTimer.TotalTimeSeconds);
			}
			else
			{
				weaponItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, -MathHelper.Pi);
			}

			base.Update();
		}

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
