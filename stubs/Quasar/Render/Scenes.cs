// Stand-in for the engine's cameras, lights and special scenes: plain values and plain matrix maths, nothing is drawn.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Elements;
using Quasar.Elements.Cameras;
using Quasar.Meshes;
using Quasar.Shaders;

namespace Quasar.Elements
{
    /// <summary>A camera: a view transform and a projection.</summary>
    public partial class Camera
    {
        protected Matrix projection = Matrix.Identity;

        /// <summary>The view: set its Matrix to a look-at matrix.</summary>
        protected readonly Transform cameraTransform = new Transform();

        /// <summary>A world point to screen space (x and y from -1 to 1), w kept.</summary>
        public Vector4 ProjectPoint(Vector3 point)
        {
            Vector4 p = Vector4.Transform(new Vector4(point, 1f), cameraTransform.Matrix * projection);
            if (p.W != 0)
                p = new Vector4(p.X / p.W, p.Y / p.W, p.Z / p.W, p.W);
            return p;
        }

        /// <summary>A screen-space point back to this camera's world space.</summary>
        public Vector4 UnprojectPoint(Vector4 point)
        {
            Vector4 p = Vector4.Transform(new Vector4(point.X, point.Y, point.Z, 1f), Matrix.Invert(cameraTransform.Matrix * projection));
            if (p.W != 0)
                p = new Vector4(p.X / p.W, p.Y / p.W, p.Z / p.W, 1f);
            return p;
        }
    }

    /// <summary>A light: colours kept as values.</summary>
    public partial class Light
    {
        public Light() { }

        public Light(Vector3 diffuse)
        {
            Diffuse = diffuse;
        }

        public Vector3 Diffuse { get; set; } = Vector3.One;
        public Vector3 Ambient { get; set; }
        public Vector3 Specular { get; set; }
        public Vector3 Attenuation { get; set; } = new Vector3(1f, 0f, 0f);

        /// <summary>Turns the light to shine from where it is toward the origin.</summary>
        public void UpdateRotationFromTranslation()
        {
            Vector3 position = Transform.Translation;
            if (position == Vector3.Zero)
                return;
            Vector3 up = System.Math.Abs(Vector3.Normalize(position).Y) > 0.99f ? Vector3.Forward : Vector3.Up;
            Transform.Rotation = Quaternion.CreateFromRotationMatrix(Matrix.Invert(Matrix.CreateLookAt(position, Vector3.Zero, up)));
        }
    }
}

namespace Quasar.Elements.Cameras
{
    /// <summary>The size of the virtual 2D screen, in 2D units.</summary>
    public static partial class Camera2D
    {
        public const int PseudoBackBufferWidth = 1280;
        public const int PseudoBackBufferHeight = 720;

        public static Vector2 PseudoBackBufferSize
        {
            get { return new Vector2(PseudoBackBufferWidth, PseudoBackBufferHeight); }
        }
    }

    /// <summary>A camera at a position looking at a target.</summary>
    public partial class LookAtCamera
    {
        public LookAtCamera(Vector3 position, Vector3 target)
        {
            cameraTransform.Matrix = Matrix.CreateLookAt(position, target, Vector3.Up);
        }

        /// <summary>Sets a perspective projection from the aspect ratio and the vertical field of view.</summary>
        public void SetViewportSize(float aspectRatio, float fieldOfView)
        {
            projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, 0.01f, 1000f);
        }
    }
}

namespace Quasar.Scenes
{
    /// <summary>A scene of 2D items; its camera maps the virtual 2D screen (centre origin, Y up) to -1..1.</summary>
    public partial class Scene2D
    {
        public Scene2D()
        {
            Camera = new Camera2DView();
        }

        private class Camera2DView : Camera
        {
            public Camera2DView()
            {
                projection = Matrix.CreateOrthographic(Camera2D.PseudoBackBufferWidth, Camera2D.PseudoBackBufferHeight, -1000f, 1000f);
            }
        }
    }

    /// <summary>A scene that draws a texture through a full-screen post-process item.</summary>
    public partial class PostprocessScene
    {
        public PostprocessScene(Texture2D texture)
        {
            PostProcess = new PostprocessItem(texture);
            Add(PostProcess);
        }

        public PostprocessItem PostProcess { get; private set; }
    }

    /// <summary>The full-screen rectangle of a post-process scene.</summary>
    public class PostprocessItem : RenderItem
    {
        public PostprocessItem(Texture2D texture)
            : base(new Sized2DRectangleMesh(Camera2D.PseudoBackBufferSize, texture))
        {
        }

        public Material Material { get { return Mesh.FirstMaterial; } }
    }
}
