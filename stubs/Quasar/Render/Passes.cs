// Stand-in for the engine's render passes and post-processes: they keep their sources and settings; nothing is drawn and render targets are null.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Render.Sorters;

namespace Quasar.Render
{
    /// <summary>A scene to draw in a pass, with how to sort it.</summary>
    public class SceneRenderData
    {
        public SceneRenderData(Scene scene, SimpleSorter sorter) { }

        public bool ClearDepth { get; set; }
    }

    /// <summary>Draws its sources, in order, into its render target.</summary>
    public partial class RenderPass
    {
        private readonly List<SceneRenderData> sources = new List<SceneRenderData>();

        public RenderTarget2D RenderTarget { get; protected set; }
        public bool MustClearColor { get; set; }
        public bool MustClearDepth { get; set; }
        public Color BackgroundColor { get; set; }

        public void addSource(Scene scene)
        {
            addSource(new SceneRenderData(scene, SimpleSorter.Instance));
        }

        public void addSource(Scene scene, SimpleSorter sorter)
        {
            addSource(new SceneRenderData(scene, sorter));
        }

        public void addSource(SceneRenderData source)
        {
            sources.Add(source);
        }

        public void insertSource(int index, Scene scene)
        {
            sources.Insert(index, new SceneRenderData(scene, SimpleSorter.Instance));
        }

        /// <summary>Removes every source.</summary>
        public void Clear()
        {
            sources.Clear();
        }

        public void Render() { }

        public void Dispose() { }
    }

    /// <summary>A pass drawn with the 2D camera.</summary>
    public partial class RenderPass2D
    {
        public RenderPass2D(bool ownTarget) { }

        /// <summary>A screen-sized render target; there is no graphics device, so none is made.</summary>
        public static RenderTarget2D CreateRenderTarget()
        {
            return null;
        }

        public static RenderTarget2D CreateRenderTarget(Vector2 size)
        {
            return null;
        }
    }

    /// <summary>A chain that ends in a final pass; the game adds it to its section.</summary>
    public partial class RenderProcess
    {
        public RenderProcess(RenderPass finalPass)
        {
            FinalRenderPass = finalPass;
        }

        public RenderProcess(RenderTarget2D target)
            : this(new RenderPass2D(false))
        {
        }

        public RenderPass FinalRenderPass { get; private set; }

        public RenderTarget2D RenderTarget { get; private set; }

        public void addSource(Scene scene)
        {
            FinalRenderPass.addSource(scene);
        }

        public void addSource(SceneRenderData source)
        {
            FinalRenderPass.addSource(source);
        }

        public void SetRenderTarget(RenderTarget2D target, bool owned)
        {
            RenderTarget = target;
        }
    }

    /// <summary>Blurs a texture by the Blur amount.</summary>
    public partial class BlurRenderProcess
    {
        public BlurRenderProcess(Texture2D source)
            : base(new RenderPass2D(false))
        {
        }

        public float Blur { get; set; }
    }

    /// <summary>Blurs by depth to fake depth of field.</summary>
    public partial class FakeDOFRenderProcess
    {
        public FakeDOFRenderProcess(Texture2D source)
            : base(new RenderPass2D(false))
        {
        }

        public float BlurAmount { get; set; }
        public Vector2 BaseDistance { get; set; }
        public Vector2 Aperture { get; set; }
    }
}

namespace Quasar.Render.Passes
{
    /// <summary>A pass drawn with antialiasing into its own target of the given size.</summary>
    public partial class AntialiasRenderPass
    {
        public AntialiasRenderPass(Vector2 size, int samples)
            : base(true)
        {
        }
    }
}

namespace Quasar.Render.Sorters
{
    /// <summary>Keeps items in the order they were added.</summary>
    public class SimpleSorter
    {
        public static readonly SimpleSorter Instance = new SimpleSorter();
    }
}
