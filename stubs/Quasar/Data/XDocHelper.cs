// Stand-in for the engine's XML helpers: read and write typed attributes; a missing or bad attribute gives the default.
using System;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    public static partial class XDocHelper
    {
        /// <summary>The attribute's text, or "" if it is missing.</summary>
        public static string GetAttribute(this XElement xe, string name)
        {
            XAttribute attribute = xe.Attribute(name);
            return attribute == null ? "" : attribute.Value;
        }

        public static int ParseIntAttribute(this XElement xe, string name, int defaultValue = 0)
        {
            int value;
            return int.TryParse(xe.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static long ParseLongAttribute(this XElement xe, string name)
        {
            long value;
            return long.TryParse(xe.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public static float ParseFloatAttribute(this XElement xe, string name, float defaultValue = 0)
        {
            float value;
            return float.TryParse(xe.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static bool ParseBoolAttribute(this XElement xe, string name)
        {
            bool value;
            return bool.TryParse(xe.GetAttribute(name), out value) && value;
        }

        /// <summary>"x y" (spaces, commas or semicolons between the numbers).</summary>
        public static Vector2 ParseVector2Attribute(this XElement xe, string name)
        {
            float[] v = ParseFloats(xe.GetAttribute(name), 2);
            return new Vector2(v[0], v[1]);
        }

        /// <summary>"x y z" (spaces, commas or semicolons between the numbers).</summary>
        public static Vector3 ParseVector3Attribute(this XElement xe, string name)
        {
            float[] v = ParseFloats(xe.GetAttribute(name), 3);
            return new Vector3(v[0], v[1], v[2]);
        }

        public static void SetAttribute(this XElement xe, string name, string value)
        {
            xe.SetAttributeValue(name, value);
        }

        public static void SetIntAttribute(this XElement xe, string name, int value)
        {
            xe.SetAttributeValue(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetLongAttribute(this XElement xe, string name, long value)
        {
            xe.SetAttributeValue(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetBoolAttribute(this XElement xe, string name, bool value)
        {
            xe.SetAttributeValue(name, value ? "true" : "false");
        }

        private static float[] ParseFloats(string text, int count)
        {
            float[] result = new float[count];
            string[] parts = text.Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < count && i < parts.Length; i++)
                float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out result[i]);
            return result;
        }
    }
}
