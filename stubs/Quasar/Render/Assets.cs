// Stand-in for the engine's asset stores (textures, shaders, fonts, meshes, sounds): each name gives a placeholder or null, never an error.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quasar
{
    /// <summary>Assets by name; an unknown name is made once by the store's factory and kept.</summary>
    public class AssetTable<T> where T : class
    {
        private readonly Dictionary<string, T> assets = new Dictionary<string, T>();
        private readonly Func<string, T> create;

        internal AssetTable(Func<string, T> create)
        {
            this.create = create;
        }

        public T this[string name]
        {
            get
            {
                T asset;
                if (!assets.TryGetValue(name, out asset))
                {
                    asset = create(name);
                    assets[name] = asset;
                }
                return asset;
            }
        }
    }
}

namespace Quasar.Textures
{
    /// <summary>Textures by name; there are no image files here, so every texture is null.</summary>
    public static partial class TextureManager
    {
        public static readonly AssetTable<Texture2D> Textures = new AssetTable<Texture2D>(name => null);

        public static Texture2D LoadTexture(string name, bool keep = false)
        {
            return null;
        }
    }

    /// <summary>Cube textures by name; every one is null.</summary>
    public static partial class CubeTextureManager
    {
        public static readonly AssetTable<TextureCube> Textures = new AssetTable<TextureCube>(name => null);
    }
}

namespace Quasar.Shaders
{
    /// <summary>A shader, known by name only.</summary>
    public class Shader { }

    /// <summary>Shaders by name; each name gives a placeholder shader.</summary>
    public static partial class ShaderManager
    {
        public static readonly AssetTable<Shader> Shaders = new AssetTable<Shader>(name => new Shader());
    }
}

namespace Quasar.Meshes
{
    /// <summary>Model meshes by name; each name gives an empty placeholder mesh.</summary>
    public static partial class MeshManager
    {
        public static readonly AssetTable<Mesh> Meshes = new AssetTable<Mesh>(name => new XMesh(name));
    }
}

namespace Quasar.Meshes.Text
{
    /// <summary>A font, known by name only.</summary>
    public partial class BitmapFont { }

    /// <summary>Fonts by name; each name gives a placeholder font.</summary>
    public static partial class BitmapFontManager
    {
        public static readonly AssetTable<BitmapFont> Fonts = new AssetTable<BitmapFont>(name => new BitmapFont());
    }
}

namespace Quasar.Particles
{
    /// <summary>A particle emitter in the scene tree; bursts emit nothing.</summary>
    public partial class ParticleSystem
    {
        public static ParticleSystem Load(string name)
        {
            return new ParticleSystem();
        }

        public void Burst() { }

        public void Burst(Vector3 position) { }
    }
}

namespace Quasar.Xml
{
    /// <summary>Loads element trees described in content files; none exist here, so an empty element comes back.</summary>
    public static class ElementLoader
    {
        public static Element Load(string name)
        {
            return new Element();
        }
    }

    /// <summary>Loads model definitions; none exist here, so an item without meshes comes back.</summary>
    public static class ModelLoader
    {
        public static RenderItem LoadModelDefinition(string name)
        {
            return new RenderItem();
        }
    }
}

namespace Quasar.Global.Utils
{
    /// <summary>Ray picking against model triangles; models have no triangles here, so nothing is hit.</summary>
    public static partial class Picking
    {
        public static void ExtractTriangles(List<Vector3> triangles, Microsoft.Xna.Framework.Graphics.Model model) { }

        public static float? RayIntersectsModel(Ray ray, List<Vector3> triangles, ref Matrix world, out bool isInside, out Vector3 p0, out Vector3 p1, out Vector3 p2)
        {
            isInside = false;
            p0 = p1 = p2 = Vector3.Zero;
            return null;
        }
    }
}
