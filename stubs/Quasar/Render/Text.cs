// Stand-in for the engine's text meshes: they hold the exact text the game writes (Text / StringBuilder); nothing is drawn.
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace Quasar.Meshes.Text
{
    /// <summary>Where and how big a line of text is.</summary>
    public partial class TextDrawProperties
    {
        public TextDrawProperties(float scale, Vector2 position, HorizontalAlignment horizontalAlignment)
        {
            Scale = scale;
            Position = position;
        }

        public TextDrawProperties(Vector2 position, HorizontalAlignment horizontalAlignment)
            : this(1f, position, horizontalAlignment)
        {
        }

        public TextDrawProperties(float scale, Vector2 position)
            : this(scale, position, HorizontalAlignment.Left)
        {
        }

        public TextDrawProperties(float scale, HorizontalAlignment horizontalAlignment)
            : this(scale, Vector2.Zero, horizontalAlignment)
        {
        }

        public TextDrawProperties(HorizontalAlignment horizontalAlignment)
            : this(1f, Vector2.Zero, horizontalAlignment)
        {
        }

        public float Scale { get; set; }
        public Vector2 Position { get; set; }
    }

    /// <summary>Text laid out in a box: the box is centred on Position.</summary>
    public partial class TextBoxDrawProperties
    {
        public TextBoxDrawProperties(HorizontalAlignment horizontalAlignment, Layout2D.LayoutData box, float scale, VerticalAlignment verticalAlignment)
            : this(horizontalAlignment, box.size, scale, verticalAlignment, box.position)
        {
        }

        public TextBoxDrawProperties(HorizontalAlignment horizontalAlignment, Vector2 size, float scale, VerticalAlignment verticalAlignment, Vector2 position)
            : base(scale, position, horizontalAlignment)
        {
        }
    }

    /// <summary>A line of text. Text and StringBuilder are the same characters: read Text for the current text.</summary>
    public partial class TextMesh
    {
        private readonly StringBuilder text;

        public TextMesh(BitmapFont font, TextDrawProperties properties)
            : this(font, properties, 16, false)
        {
        }

        public TextMesh(BitmapFont font, TextDrawProperties properties, int capacity)
            : this(font, properties, capacity, false)
        {
        }

        /// <summary>The capacity is the expected length; longer text is kept whole.</summary>
        public TextMesh(BitmapFont font, TextDrawProperties properties, int capacity, bool dynamic)
        {
            text = new StringBuilder(capacity);
            Scale = properties.Scale;
            Offset = properties.Position;
        }

        /// <summary>The text itself; the game clears it (Length = 0) and appends to it.</summary>
        public StringBuilder StringBuilder { get { return text; } }

        public string Text
        {
            get { return text.ToString(); }
            set
            {
                text.Clear();
                text.Append(value);
            }
        }

        public float Scale { get; set; }
    }

    /// <summary>Text laid out in a box.</summary>
    public partial class TextBoxMesh
    {
        public TextBoxMesh(BitmapFont font, TextBoxDrawProperties properties, int capacity)
            : base(font, properties, capacity, false)
        {
        }

        public TextBoxMesh(BitmapFont font, TextBoxDrawProperties properties, int capacity, bool dynamic)
            : base(font, properties, capacity, dynamic)
        {
        }
    }
}
