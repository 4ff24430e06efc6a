// Stand-in for the engine's StringBuilder helpers: they append numbers and dates as text, for real.
using System;
using System.Globalization;
using System.Text;
using Quasar.Meshes.Text;

namespace Quasar.Global
{
    /// <summary>
    /// Appends numbers as text. NumberGroup puts a comma every three digits (1,200),
    /// PositiveSign writes '+' before numbers above zero, ReserveSpaceForSign writes a space
    /// where no sign is written. For whole numbers a minimum digit count pads with spaces, or
    /// with zeros when KeepNonSignificantZeroOnLeft is set (07). For decimals the count is the
    /// number of decimals (75.0) and TrimZeros drops trailing zeros (2.50 -> 2.5, 3.00 -> 3).
    /// </summary>
    public static class StringBuilderExtensions
    {
        public static StringBuilder AppendNumber(this StringBuilder sb, long value)
        {
            return AppendNumber(sb, value, 0, AppendNumberOptions.None);
        }

        public static StringBuilder AppendNumber(this StringBuilder sb, long value, AppendNumberOptions options)
        {
            return AppendNumber(sb, value, 0, options);
        }

        public static StringBuilder AppendNumber(this StringBuilder sb, long value, int minDigits, AppendNumberOptions options)
        {
            string digits = value.ToString(CultureInfo.InvariantCulture).TrimStart('-');
            bool zeros = (options & AppendNumberOptions.KeepNonSignificantZeroOnLeft) != 0;
            if (zeros)
                digits = digits.PadLeft(minDigits, '0');
            string number = Sign(value < 0, value > 0, options) + Group(digits, options);
            if (!zeros)
                number = number.PadLeft(number.Length + Math.Max(0, minDigits - digits.Length));
            return sb.Append(number);
        }

        public static StringBuilder AppendNumber(this StringBuilder sb, float value, int decimals)
        {
            return AppendNumber(sb, value, decimals, AppendNumberOptions.None);
        }

        public static StringBuilder AppendNumber(this StringBuilder sb, float value, int decimals, AppendNumberOptions options)
        {
            // With zeros kept on the left the count is the number of whole digits (01).
            if ((options & AppendNumberOptions.KeepNonSignificantZeroOnLeft) != 0)
                return AppendNumber(sb, (long)Math.Round(value), decimals, options);
            string text = Math.Abs(value).ToString("F" + Math.Max(0, decimals), CultureInfo.InvariantCulture);
            int point = text.IndexOf('.');
            string whole = point < 0 ? text : text.Substring(0, point);
            string fraction = point < 0 ? "" : text.Substring(point + 1);
            if ((options & AppendNumberOptions.TrimZeros) != 0)
                fraction = fraction.TrimEnd('0');
            bool isZero = text.Trim('0', '.').Length == 0;
            sb.Append(Sign(value < 0 && !isZero, value > 0 && !isZero, options));
            sb.Append(Group(whole, options));
            if (fraction.Length > 0)
                sb.Append('.').Append(fraction);
            return sb;
        }

        /// <summary>Appends a date as year/month/day, for example 2011/03/27.</summary>
        public static StringBuilder AppendDate(this StringBuilder sb, DateTime date)
        {
            return sb.Append(date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
        }

        private static string Sign(bool negative, bool positive, AppendNumberOptions options)
        {
            if (negative)
                return "-";
            if (positive && (options & AppendNumberOptions.PositiveSign) != 0)
                return "+";
            if ((options & AppendNumberOptions.ReserveSpaceForSign) != 0)
                return " ";
            return "";
        }

        private static string Group(string digits, AppendNumberOptions options)
        {
            if ((options & AppendNumberOptions.NumberGroup) == 0)
                return digits;
            StringBuilder grouped = new StringBuilder();
            for (int i = 0; i < digits.Length; i++)
            {
                if (i > 0 && (digits.Length - i) % 3 == 0)
                    grouped.Append(',');
                grouped.Append(digits[i]);
            }
            return grouped.ToString();
        }
    }
}
