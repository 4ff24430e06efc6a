/*
 * Displays one weapon model with a chosen camo skin and rebuilds the mesh only when the weapon or
 * camo id changes. SwitchWeapon looks up both ids in SkinManager and loads the gun's mesh and
 * textures by the weapon's name. It binds the skin's shader and its skin texture when one is
 * named, and replaces the mesh added earlier.
 */
using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Shaders;
using Microsoft.Xna.Framework;
using Quasar.Textures;
using Quasar.Input;
using Quasar.Audios;
using FiringRange2.Logic;

namespace FiringRange2.Items.Menu
{
    class WeaponDetailItem : RenderItem
    {
        #region Variables

        XMesh weaponMesh;
        /// <summary>
        /// Returns the current weapon mesh, which is null until the first SwitchWeapon builds one.
        /// </summary>
        public XMesh CarMesh { get { return weaponMesh; } }

        /// <summary>
        /// Ids of the model now shown; SwitchWeapon compares against them to skip rebuilding.
        /// </summary>
        string currentWeaponId = "";
        string currentCamoId = "";

        #endregion
        #region Standard Methods

        public WeaponDetailItem()
        {
            
        }

        public void SwitchWeapon(string weaponId, string camoId)
        {
            if (weaponId != currentWeaponId || camoId != currentCamoId)
            {
                currentWeaponId = weaponId;
                currentCamoId = camoId;

                if (weaponMesh != null)
                {
                    // The old mesh is detached before the new one is added, so only one weapon is
                    // drawn.
                    removeMesh(weaponMesh);
                }

                var data = SkinManager.GetWeapon(weaponId);
                var skin = SkinManager.GetSkin(camoId);

                string meshId = "Guns/" + weaponId;
                weaponMesh = new XMesh(meshId);
                weaponMesh.Shader = ShaderManager.Shaders[skin.Shader];

                // Material slots are filled as follows: 0 holds the base texture and 1 the mask.
                // Slot 2 holds the skin texture, set only when the skin names one. Slot 3 holds
                // the cubemap.
                weaponMesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Guns/" + data.Name + "Tex");
                weaponMesh.FirstMaterial.SetTexture(1, TextureManager.LoadTexture("Models/Guns/" + data.Name + "Mask"));
                if (skin.Texture.Length > 0)
                    weaponMesh.FirstMaterial.SetTexture(2, TextureManager.Textures["Skins/" + skin.Texture]);
                weaponMesh.FirstMaterial.SetTexture(3, CubeTextureManager.Textures["Cubemap"]);

                weaponMesh.FirstMaterial.Ambient = new Vector3(0.3f);
                weaponMesh.FirstMaterial.Diffuse = weaponMesh.FirstMaterial.Specular = Vector3.One;
                weaponMesh.FirstMaterial.Shininess = 16f;

                this.addMesh(weaponMesh);
            }
        }

        protected override void DoUpdate()
        {
            base.DoUpdate();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
        #endregion
    }
}
