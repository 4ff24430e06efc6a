// Stand-in for the Quasar engine: the scene tree (elements, render items, meshes, scenes) that draws nothing.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar
{
    /// <summary>Position, rotation and scale of an element.</summary>
    public class Transform
    {
        public Vector3 Translation = Vector3.Zero;
        public Quaternion Rotation = Quaternion.Identity;
        public Vector3 Scale = Vector3.One;
        public bool IgnoreParent;

        /// <summary>Scale, then rotation, then translation; setting it splits the matrix back into the three values.</summary>
        public Matrix Matrix
        {
            get { return Matrix.CreateScale(Scale) * Matrix.CreateFromQuaternion(Rotation) * Matrix.CreateTranslation(Translation); }
            set
            {
                Vector3 scale;
                Quaternion rotation;
                Vector3 translation;
                if (value.Decompose(out scale, out rotation, out translation))
                {
                    Scale = scale;
                    Rotation = rotation;
                    Translation = translation;
                }
            }
        }

        public Matrix WorldMatrix { get { return Matrix; } }
    }

    /// <summary>A node of the scene tree: children are updated after the node itself.</summary>
    public partial class Element
    {
        private readonly List<Element> children = new List<Element>();
        private readonly Transform transform = new Transform();

        public Element Parent { get; private set; }
        public bool Visible { get; set; } = true;
        public Transform Transform { get { return transform; } }
        public IList<Element> Children { get { return children; } }

        public virtual void addChild(Element child)
        {
            if (child == null)
                return;
            if (child.Parent != null)
                child.Parent.removeChild(child);
            child.Parent = this;
            children.Add(child);
        }

        public virtual void removeChild(Element child)
        {
            if (child != null && children.Remove(child))
                child.Parent = null;
        }

        public void Update()
        {
            DoUpdate();
            foreach (Element child in children.ToArray())
                if (child.Parent == this)
                    child.Update();
        }
    }

    /// <summary>An element that holds meshes.</summary>
    public partial class RenderItem
    {
        private readonly List<Quasar.Meshes.Mesh> meshes = new List<Quasar.Meshes.Mesh>();
        private readonly List<Quasar.Elements.Light> lights = new List<Quasar.Elements.Light>();

        public RenderItem() { }

        public RenderItem(Quasar.Meshes.Mesh mesh)
        {
            addMesh(mesh);
        }

        public float Alpha { get; set; } = 1f;

        /// <summary>Adds a light that lights this item only.</summary>
        public void addLight(Quasar.Elements.Light light)
        {
            if (light != null)
                lights.Add(light);
        }

        public IList<Quasar.Meshes.Mesh> Meshes { get { return meshes; } }

        /// <summary>The first mesh of the item, if any.</summary>
        public Quasar.Meshes.Mesh Mesh { get { return meshes.Count > 0 ? meshes[0] : null; } }

        public virtual void addMesh(Quasar.Meshes.Mesh mesh)
        {
            if (mesh != null)
                meshes.Add(mesh);
        }

        public virtual void removeMesh(Quasar.Meshes.Mesh mesh)
        {
            meshes.Remove(mesh);
        }

        public void clearMeshes()
        {
            meshes.Clear();
        }
    }

    /// <summary>A set of root elements updated together; enabled scenes update their items.</summary>
    public partial class Scene
    {
        private readonly List<Element> items = new List<Element>();
        private readonly List<Quasar.Elements.Light> lights = new List<Quasar.Elements.Light>();

        /// <summary>The scene being updated right now (the last one, between updates).</summary>
        public static Scene CurrentInstance { get; private set; }

        public bool Enabled { get; set; } = true;
        public IList<Element> Items { get { return items; } }
        public Quasar.Elements.Camera Camera { get; set; }

        public void addLight(Quasar.Elements.Light light)
        {
            if (light != null)
                lights.Add(light);
        }

        public void Add(Element element)
        {
            if (element != null)
                items.Add(element);
        }

        public void Remove(Element element)
        {
            items.Remove(element);
        }

        /// <summary>Updates every item of the scene.</summary>
        protected void UpdateItems()
        {
            CurrentInstance = this;
            foreach (Element item in items.ToArray())
                item.Update();
        }
    }
}

namespace Quasar.Meshes
{
    /// <summary>A drawable piece of an item; nothing is drawn here.</summary>
    public partial class Mesh
    {
        public bool Visible { get; set; } = true;
        public Vector2 Offset { get; set; }
        public float Alpha { get; set; } = 1f;
    }
}
