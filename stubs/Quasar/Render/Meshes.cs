// Stand-in for the engine's meshes and materials: sizes, colours and textures are kept as plain values; nothing is drawn.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;
using Quasar.Shaders;

namespace Quasar.Shaders
{
    /// <summary>How a mesh is shaded: colours, textures and shader parameters.</summary>
    public partial class Material
    {
        /// <summary>When a mesh is drawn relative to the others.</summary>
        public enum Priority { Normal, AfterParticles }

        private readonly List<Texture> textures = new List<Texture>();
        private readonly List<float> floatParameters = new List<float>();
        private readonly List<Vector4> vector4Parameters = new List<Vector4>();

        public Vector3 Diffuse { get; set; } = Vector3.One;
        public Vector3 Ambient { get; set; } = Vector3.One;
        public Vector3 Specular { get; set; } = Vector3.Zero;
        public float Shininess { get; set; }
        public float Alpha { get; set; } = 1f;
        public float AlphaTest { get; set; }
        public Priority RenderPriority { get; set; }

        /// <summary>Texture slots in order; slot 0 is the main texture.</summary>
        public List<Texture> Textures { get { return textures; } }
        public List<float> FloatParameters { get { return floatParameters; } }
        public List<Vector4> Vector4Parameters { get { return vector4Parameters; } }

        /// <summary>The diffuse colour and the alpha together.</summary>
        public Vector4 DiffuseWithAlpha
        {
            get { return new Vector4(Diffuse, Alpha); }
            set
            {
                Diffuse = new Vector3(value.X, value.Y, value.Z);
                Alpha = value.W;
            }
        }

        /// <summary>The texture in slot 0.</summary>
        public Texture Texture
        {
            get { return textures.Count > 0 ? textures[0] : null; }
            set { SetTexture(0, value); }
        }

        /// <summary>Puts a texture in a slot, adding empty slots before it if needed.</summary>
        public void SetTexture(int index, Texture texture)
        {
            while (textures.Count <= index)
                textures.Add(null);
            textures[index] = texture;
        }

        /// <summary>Would make the mesh always drawn as transparent; nothing is drawn here.</summary>
        public void SetForcedAlpha(bool forced) { }
    }
}

namespace Quasar.Meshes
{
    /// <summary>A mesh has at least one material; its colour and texture are those of the first one.</summary>
    public partial class Mesh
    {
        protected readonly List<Material> materials = new List<Material>();

        public Mesh()
        {
            materials.Add(new Material());
        }

        public Material FirstMaterial { get { return materials[0]; } }
        public Shader Shader { get; set; }
        public BoundingSphere BoundingSphere { get; protected set; } = new BoundingSphere(Vector3.Zero, 1f);

        public Vector3 Diffuse
        {
            get { return FirstMaterial.Diffuse; }
            set { FirstMaterial.Diffuse = value; }
        }

        public Vector3 Ambient
        {
            get { return FirstMaterial.Ambient; }
            set { FirstMaterial.Ambient = value; }
        }

        public Texture Texture
        {
            get { return FirstMaterial.Texture; }
            set { FirstMaterial.Texture = value; }
        }

        /// <summary>A copy of the mesh that shares its materials.</summary>
        public Mesh Clone()
        {
            return (Mesh)MemberwiseClone();
        }
    }

    /// <summary>A flat rectangle of a given size, placed at its offset.</summary>
    public partial class Sized2DRectangleMesh
    {
        public Sized2DRectangleMesh(Vector2 size)
        {
            Size = size;
        }

        public Sized2DRectangleMesh(Vector2 size, Texture2D texture)
        {
            Size = size;
            Texture = texture;
        }

        public Sized2DRectangleMesh(Vector2 size, Vector3 color)
        {
            Size = size;
            Diffuse = color;
        }

        public Sized2DRectangleMesh(Vector2 size, Vector2 offset, Texture2D texture)
        {
            Size = size;
            Offset = offset;
            Texture = texture;
        }

        public Sized2DRectangleMesh(Layout2D.LayoutData layout, Texture2D texture)
            : this(layout.size, layout.position, texture)
        {
        }

        public Sized2DRectangleMesh(Layout2D.LayoutData layout, Vector3 color)
        {
            Size = layout.size;
            Offset = layout.position;
            Diffuse = color;
        }

        public Vector2 Size { get; set; }

        /// <summary>The rectangle as a layout: its offset is the centre, its size the size.</summary>
        public Layout2D.LayoutData Layout
        {
            get { return new Layout2D.LayoutData(Offset, Size); }
            set
            {
                Size = value.size;
                Offset = value.position;
            }
        }

        public Vector2 UVMinValue { get; set; }
        public float Rotation { get; set; }
    }

    /// <summary>Many small rectangles in one mesh, rebuilt by the caller each frame.</summary>
    public partial class RectangleListMesh
    {
        /// <summary>One rectangle of the list.</summary>
        public struct RectangleData
        {
            public Vector3 Position;
            public Vector2 Size;
            public Vector4 Diffuse;
            public float Rotation;
        }

        private readonly List<RectangleData> rectangles;

        public RectangleListMesh(int capacity, Texture2D texture)
        {
            rectangles = new List<RectangleData>(capacity);
            Texture = texture;
        }

        /// <summary>Lays the rectangles on the XZ plane instead of XY.</summary>
        public bool UseXZCoords { get; set; }

        public void ClearRectangles()
        {
            rectangles.Clear();
        }

        public void AddRectangle(ref RectangleData rectangle)
        {
            rectangles.Add(rectangle);
        }

        /// <summary>Would upload the rectangles to the graphics card; nothing to do here.</summary>
        public void UpdateData() { }
    }

    /// <summary>A model mesh loaded by name; there are no model files, so it has no geometry.</summary>
    public partial class XMesh
    {
        public XMesh(string name) { }
    }

    /// <summary>A textured rectangle whose borders keep their size when it is stretched.</summary>
    public partial class BorderedRectangle
    {
        public BorderedRectangle(Texture2D texture, Vector2 size, float[] borders)
        {
            Texture = texture;
        }

        public BorderedRectangle(Texture2D texture, Vector2 size, Vector2 offset, float[] borders, float[] uvBorders)
        {
            Texture = texture;
            Offset = offset;
        }
    }
}

namespace Quasar.Meshes.Generic
{
    /// <summary>A mesh whose vertices and indices the subclass fills in.</summary>
    public partial class UserIndexVertexMesh<T>
    {
        protected T[] verticesBuffer;
        protected short[] indicesBuffer;
        protected bool hasSimpleLayout = true;

        public int PrimitiveCount { get; protected set; }

        /// <summary>Makes room for the given number of vertices and indices.</summary>
        protected void initMesh(int vertexCount, int indexCount, bool dynamic)
        {
            verticesBuffer = new T[vertexCount];
            indicesBuffer = new short[indexCount];
        }
    }
}

namespace Quasar.Global.Vertex
{
    /// <summary>A vertex with a position and a texture coordinate.</summary>
    public partial struct VertexPositionUV
    {
        public Vector3 Position;
        public Vector2 UV;

        public VertexPositionUV(Vector3 position, Vector2 uv)
        {
            Position = position;
            UV = uv;
        }
    }
}

namespace Quasar.GameUtils.Meshes
{
    /// <summary>The framed panel behind HUD windows.</summary>
    public partial class HUDRectangle
    {
        public HUDRectangle(Vector2 size) { }

        public HUDRectangle(Layout2D.LayoutData layout)
        {
            Offset = layout.position;
        }
    }

    /// <summary>The patterned inner panel of HUD windows.</summary>
    public partial class HUDDetailRectangle
    {
        public HUDDetailRectangle(Vector2 size) { }

        public HUDDetailRectangle(Layout2D.LayoutData layout)
        {
            Offset = layout.position;
        }
    }
}
