// Stand-in for the engine's 2D layout helpers: they compute rectangles for real, in 2D camera units (origin at the centre, Y up).
using System;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    /// <summary>
    /// Splits rectangles. A rectangle is its centre and its size. "Fixed" parts have the given
    /// width or height, "Float" parts take what is left; the fixed part is always the first out
    /// value. Vertical layouts name their parts from top to bottom (FixedFloat: fixed on top),
    /// horizontal ones from left to right (FixedFloat: fixed on the left).
    /// </summary>
    public static partial class Layout2D
    {
        /// <summary>A rectangle: centre position and size.</summary>
        public partial struct LayoutData
        {
            public Vector2 position;
            public Vector2 size;

            public LayoutData(Vector2 size)
                : this(Vector2.Zero, size)
            {
            }

            public LayoutData(Vector2 position, Vector2 size)
            {
                this.position = position;
                this.size = size;
            }

            public Vector2 Top { get { return position + new Vector2(0, size.Y * 0.5f); } }
            public Vector2 Bottom { get { return position - new Vector2(0, size.Y * 0.5f); } }
            public Vector2 BottomLeft { get { return position - size * 0.5f; } }
        }

        /// <summary>The rectangle shrunk by the border on every side.</summary>
        public static void InsideBorderLayout(LayoutData layout, float border, out LayoutData inside)
        {
            inside = new LayoutData(layout.position, Shrink(layout.size, new Vector2(border, border)));
        }

        /// <summary>The rectangle shrunk by the border on its left and right sides.</summary>
        public static void InsideHorizontalBorderLayout(LayoutData layout, float border, out LayoutData inside)
        {
            inside = new LayoutData(layout.position, Shrink(layout.size, new Vector2(border, 0)));
        }

        /// <summary>The rectangle shrunk by the border on its top and bottom sides.</summary>
        public static void InsideVerticalBorderLayout(LayoutData layout, float border, out LayoutData inside)
        {
            inside = new LayoutData(layout.position, Shrink(layout.size, new Vector2(0, border)));
        }

        /// <summary>A fixed-height part on top, the rest below, with spacing between them.</summary>
        public static void VerticalFixedFloatLayout(LayoutData layout, float fixedSize, float spacing, out LayoutData fixedPart, out LayoutData floatPart)
        {
            SplitVertical(layout, fixedSize, spacing, true, out fixedPart, out floatPart);
        }

        /// <summary>The rest on top, a fixed-height part below, with spacing between them.</summary>
        public static void VerticalFloatFixedLayout(LayoutData layout, float fixedSize, float spacing, out LayoutData fixedPart, out LayoutData floatPart)
        {
            SplitVertical(layout, fixedSize, spacing, false, out fixedPart, out floatPart);
        }

        /// <summary>A fixed-width part on the left, the rest on the right, with spacing between them.</summary>
        public static void HorizontalFixedFloatLayout(LayoutData layout, float fixedSize, float spacing, out LayoutData fixedPart, out LayoutData floatPart)
        {
            SplitHorizontal(layout, fixedSize, spacing, true, out fixedPart, out floatPart);
        }

        /// <summary>The rest on the left, a fixed-width part on the right, with spacing between them.</summary>
        public static void HorizontalFloatFixedLayout(LayoutData layout, float fixedSize, float spacing, out LayoutData fixedPart, out LayoutData floatPart)
        {
            SplitHorizontal(layout, fixedSize, spacing, false, out fixedPart, out floatPart);
        }

        /// <summary>The left part takes the given share (0 to 1) of the width left after the spacing, the right part the rest.</summary>
        public static void HorizontalRelativeSizeLayout(LayoutData layout, float share, float spacing, out LayoutData left, out LayoutData right)
        {
            float width = Math.Max(0, layout.size.X - spacing) * MathHelper.Clamp(share, 0, 1);
            SplitHorizontal(layout, width, spacing, true, out left, out right);
        }

        /// <summary>
        /// Cell number index of a grid of columns x rows with spacing between cells, counted
        /// row by row from the top left.
        /// </summary>
        public static void GridLayout(LayoutData layout, int columns, int rows, float spacing, int index, out LayoutData cell)
        {
            Vector2 cellSize = new Vector2(
                Math.Max(0, (layout.size.X - spacing * (columns - 1)) / columns),
                Math.Max(0, (layout.size.Y - spacing * (rows - 1)) / rows));
            int column = index % columns;
            int row = index / columns;
            Vector2 topLeft = layout.position + new Vector2(-layout.size.X, layout.size.Y) * 0.5f;
            Vector2 centre = topLeft + new Vector2(
                column * (cellSize.X + spacing) + cellSize.X * 0.5f,
                -(row * (cellSize.Y + spacing) + cellSize.Y * 0.5f));
            cell = new LayoutData(centre, cellSize);
        }

        /// <summary>The largest rectangle of the given width/height ratio that fits inside, centred.</summary>
        public static void KeepAspectRatio(LayoutData layout, float ratio, out LayoutData fitted)
        {
            Vector2 size = layout.size;
            if (size.X > size.Y * ratio)
                size.X = size.Y * ratio;
            else
                size.Y = size.X / ratio;
            fitted = new LayoutData(layout.position, size);
        }

        private static Vector2 Shrink(Vector2 size, Vector2 border)
        {
            return Vector2.Max(Vector2.Zero, size - border * 2);
        }

        private static void SplitVertical(LayoutData layout, float fixedSize, float spacing, bool fixedOnTop, out LayoutData fixedPart, out LayoutData floatPart)
        {
            float top = layout.position.Y + layout.size.Y * 0.5f;
            float floatSize = Math.Max(0, layout.size.Y - fixedSize - spacing);
            float firstSize = fixedOnTop ? fixedSize : floatSize;
            float secondSize = fixedOnTop ? floatSize : fixedSize;
            LayoutData first = new LayoutData(new Vector2(layout.position.X, top - firstSize * 0.5f), new Vector2(layout.size.X, firstSize));
            LayoutData second = new LayoutData(new Vector2(layout.position.X, top - firstSize - spacing - secondSize * 0.5f), new Vector2(layout.size.X, secondSize));
            fixedPart = fixedOnTop ? first : second;
            floatPart = fixedOnTop ? second : first;
        }

        private static void SplitHorizontal(LayoutData layout, float fixedSize, float spacing, bool fixedOnLeft, out LayoutData fixedPart, out LayoutData floatPart)
        {
            float left = layout.position.X - layout.size.X * 0.5f;
            float floatSize = Math.Max(0, layout.size.X - fixedSize - spacing);
            float firstSize = fixedOnLeft ? fixedSize : floatSize;
            float secondSize = fixedOnLeft ? floatSize : fixedSize;
            LayoutData first = new LayoutData(new Vector2(left + firstSize * 0.5f, layout.position.Y), new Vector2(firstSize, layout.size.Y));
            LayoutData second = new LayoutData(new Vector2(left + firstSize + spacing + secondSize * 0.5f, layout.position.Y), new Vector2(secondSize, layout.size.Y));
            fixedPart = fixedOnLeft ? first : second;
            floatPart = fixedOnLeft ? second : first;
        }
    }
}
