/*
 * Parses and checks text from form fields: plain numbers, positive integers, non-blank strings,
 * and lengths or angles read with the document's Units through RevitVerUtil. The double and string
 * methods set the out value to NaN or null when they return false, while the int overload leaves
 * whatever was parsed. Helpers also build display strings for valid ranges and points.
 */
using System.Windows.Forms;

using Autodesk.Revit.DB;

using CloudWorx.UI;

namespace CloudWorx
{
    public static class WinFormUtil
    {
        /// <summary>
        /// Shared options that append the unit symbol. GetFormatedPoint uses them for the
        /// coordinates that should carry units.
        /// </summary>
        public static readonly FormatValueOptions VisibleUnits = new FormatValueOptions
        {
            AppendUnitSymbol = true
        };

        #region "TrySet methods taking in strings and output double of some sorts"

        /// <summary>
        /// Both bounds are exclusive unless includeBottom or includeUpper is set. For example, "0"
        /// with min 0 fails unless includeBottom is true. Text that parses to NaN fails both
        /// comparisons and returns false.
        /// </summary>
        public static bool TrySetInRange(string text, double min,
            double max, out double value, bool includeBottom = false, bool includeUpper = false)
        {
            if (double.TryParse(text, out value))
            {
                if (includeBottom ? (value >= min) : (value > min))
                {
                    if (includeUpper ? (value <= max) : (value < max))
                    {
                        return true;
                    }
                }
            }
            value = double.NaN;
            return false;
        }
        public static bool TrySetPositive(string text, out double value)
        {
            // Any value strictly above zero passes, and only infinity is excluded at the top.
            return TrySetInRange(text, 0, double.PositiveInfinity, out value, false, false);
        }
        public static bool TrySetPositive(string text, Units units, out double value)
        {
            return TrySetInRange(text, units, 0, double.PositiveInfinity, out value, false);
        }

        public static bool TrySetPositive(string text, out int value)
        {
            // On failure, value keeps the parsed number, such as 0 or -3, or 0 when parsing
            // failed.
            if (int.TryParse(text, out value) && value > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Unlike the other range checks, this one has no includeUpper, so max is always exclusive.
        /// </summary>
        public static bool TrySetInRange(string text, Units units, double min,
            double max, out double value, bool includeBottom = false)
        {
            if (RevitVerUtil.TryParseLength(units, text, out value))
            {
                if ((includeBottom ? (value >= min) : (value > min)) && value < max)
                {
                    return true;
                }
            }
            value = double.NaN;
            return false;
        }

        public static bool TrySetLenghtInRange(string text, Units units, double min,
            double max, out double value, bool includeBottom = false, bool includeUpper = false)
        {

            // The min and max parameters are overwritten with values round-tripped through the
            // unit formatter. Bounds are then compared at the same display precision as the typed
            // text, so typing exactly the limit as it is displayed can pass with an inclusive
            // flag.
            RevitVerUtil.TryParseLength(units, RevitVerUtil.FormatLength(units, min), out min);
            RevitVerUtil.TryParseLength(units, RevitVerUtil.FormatLength(units, max), out max);
            if (RevitVerUtil.TryParseLength(units, text, out value))
            {
                if (includeBottom ? (value >= min) : (value > min))
                {
                    if (includeUpper ? (value <= max) : (value < max))
                    {
                        return true;
                    }
                }
            }
            value = double.NaN;
            return false;
        }
        public static bool TrySetAngleInRange(string text, Units units, double min,
            double max, out double value, bool includeBottom = false, bool includeUpper = false)
        {

            // The same round-trip as for lengths, done with the angle formatter and parser.
            RevitVerUtil.TryParseAngle(units, RevitVerUtil.FormatAngle(units, min), out min);
            RevitVerUtil.TryParseAngle(units, RevitVerUtil.FormatAngle(units, max), out max);
            if (RevitVerUtil.TryParseAngle(units, text, out value))
            {
                if (includeBottom ? (value >= min) : (value > min))
                {
                    if (includeUpper ? (value <= max) : (value < max))
                    {
                        return true;
                    }
                }
            }
            value = double.NaN;
            return false;
        }
        public static string GetValidLengthRangeString(double minFeet, double maxFeet, Units units)
        {
            // The bounds are formatted in the document's display units for a message such as the
            // valid-range prompt.
            var min = RevitVerUtil.FormatLength(units, minFeet);
            var max = RevitVerUtil.FormatLength(units, maxFeet);
            return ResManager.GetString(Properties.Resources.ValidRangeIs) + " " + min + " —— " + max;
        }
        public static string GetValidAngleRangeString(double minFeet, double maxFeet, Units units)
        {
            var min = RevitVerUtil.FormatAngle(units, minFeet);
            var max = RevitVerUtil.FormatAngle(units, maxFeet);
            return ResManager.GetString(Properties.Resources.ValidRangeIs) + " " + min + " —— " + max;
        }

        public static bool TrySetNonEmptyString(string text, out string value)
        {
            // Whitespace-only text counts as empty and fails.
            if (!string.IsNullOrWhiteSpace(text))
            {
                value = text;
                return true;
            }
            value = null;
            return false;
        }
        public static string GetFormatedPoint(Units units, XYZ point, int suffix)
        {
            var format = new FormatValueOptions() { AppendUnitSymbol = false };
            // suffix chooses which coordinates show a unit symbol: 3 gives all three, 0 gives
            // none, and any other value gives only Z.
            return $"{RevitVerUtil.FormatLength(units, point.X, suffix == 3 ? VisibleUnits : format)}, " +
                   $"{RevitVerUtil.FormatLength(units, point.Y, suffix == 3 ? VisibleUnits : format)}, " +
                   $"{RevitVerUtil.FormatLength(units, point.Z, suffix == 0 ? format : VisibleUnits)}";
        }
        public static bool TrySetLength(string text, Units units, out double value)
        {
            // Accepts any parsed length strictly between double.MinValue and double.MaxValue, with
            // no sign restriction.
            return TrySetInRange(text, units, double.MinValue, double.MaxValue, out value, false);
        }
        /// <summary>
        /// Removes prohibited symbols from text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value">Text without prohibited symbols</param>
        /// <returns>True if nothing was removed; false if not</returns>
        public static bool HasProhibitedCharacters(string text, out string value)
        {
            // The check compares lengths only. value receives the cleaned text in both outcomes,
            // and text must be non-null because its Length is read.
            value = Garrolor.Coe.API.Utilities.RemoveProhibitedSymbols(text);
            return (value.Length == text.Length);

        }

        #endregion

    }
}
