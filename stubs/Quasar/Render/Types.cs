// Stand-in for the Quasar engine's rendering, audio and content types: placeholders that draw and play nothing.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar
{
    public partial class Element : System.IDisposable
    {
        protected virtual void DoUpdate() { }
        public virtual void Dispose() { }
    }
    public partial class RenderItem : Element { }
    public partial class Audio : System.IDisposable { }
    public partial class Scene : System.IDisposable
    {
        public virtual void Update() { if (Enabled) UpdateItems(); }
        public virtual void Render() { }
        public virtual void Dispose() { }
    }
}
namespace Quasar.Elements
{
    public partial class Camera : Quasar.Element { }
    public partial class Light : Quasar.Element { }
}
namespace Quasar.Elements.Cameras
{
    public partial class LookAtCamera : Quasar.Elements.Camera { }
    public static partial class Camera2D { }
}
namespace Quasar.Scenes
{
    public partial class Scene2D : Quasar.Scene { }
    public partial class PostprocessScene : Quasar.Scene { }
}
namespace Quasar.Meshes
{
    public partial class Mesh { }
    public partial class Sized2DRectangleMesh : Mesh { }
    public partial class RectangleListMesh : Mesh { }
    public partial class XMesh : Mesh { }
    public static partial class MeshManager { }
    public partial class BorderedRectangle : Mesh { }
}
namespace Quasar.Meshes.Text
{
    public partial class BitmapFont { }
    public partial class TextMesh : Quasar.Meshes.Mesh { }
    public partial class TextBoxMesh : TextMesh { }
    public enum HorizontalAlignment { Left, Center, Right, LEFT = Left, RIGHT = Right }
    public enum VerticalAlignment { Top, Middle, Bottom, Center = Middle, BOTTOM = Bottom }
    [System.Flags]
    public enum AppendNumberOptions
    {
        None = 0,
        NumberGroup = 1,
        PositiveSign = 2,
        ReserveSpaceForSign = 4,
        KeepNonSignificantZeroOnLeft = 8,
        TrimZeros = 16,
        Comma = NumberGroup,
        ThousandsSeparator = NumberGroup,
        UseThousandSeparator = NumberGroup,
        IncludeSign = PositiveSign,
        ShowPlusSign = PositiveSign,
        Multiplayer = None,
        LeadingZeros = KeepNonSignificantZeroOnLeft,
        DecimalPlaces = None,
        PadLeft = None,
        Exactly3 = None
    }
    public partial class TextDrawProperties { }
    public partial class TextBoxDrawProperties : TextDrawProperties { }
    public static partial class BitmapFontManager { }
}
namespace Quasar.Meshes.Generic
{
    public partial class UserIndexVertexMesh<T> : Quasar.Meshes.Mesh where T : struct { }
}
namespace Quasar.Global.Vertex
{
    public partial struct VertexPositionUV { }
}
namespace Quasar.Global
{
    public static partial class Layout2D { public partial struct LayoutData { } }
}
namespace Quasar.Global.Utils { public static partial class Picking { } }
namespace Quasar.Particles
{
    public partial class ParticleSystem : Quasar.Element { }
}
namespace Quasar.Audios
{
    public partial class SimpleAudio : Quasar.Audio { }
    public partial class PooledAudio : Quasar.Audio { }
    public partial class GroupedAudio : Quasar.Audio { }
    public static partial class SoundEffectManager { }
}
namespace Quasar.GameUtils.Audio { public partial class XACTJukebox { } }
namespace Quasar.Render
{
    public partial class RenderPass { }
    public partial class RenderPass2D : RenderPass { }
    public partial class RenderProcess { }
    public partial class BlurRenderProcess : RenderProcess { }
    public partial class FakeDOFRenderProcess : RenderProcess { }
}
namespace Quasar.Render.Passes
{
    public partial class AntialiasRenderPass : Quasar.Render.RenderPass2D { }
}
namespace Quasar.Textures { public static partial class TextureManager { } public static partial class CubeTextureManager { } }
namespace Quasar.Shaders { public static partial class ShaderManager { } public partial class Material { } }
namespace Quasar.GameUtils.Meshes
{
    public partial class HUDRectangle : Quasar.Meshes.Mesh { }
    public partial class HUDDetailRectangle : Quasar.Meshes.Mesh { }
}
