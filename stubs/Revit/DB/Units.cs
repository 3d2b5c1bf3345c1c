// Stand-in of the host's API (Autodesk.Revit.DB): unit ids, a document's display units, conversion to and from the
// internal units (feet, radians), and formatting and parsing of lengths and angles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB
{
    public enum DisplayUnit
    {
        IMPERIAL = 1,
        METRIC = 2,
    }

    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }

        public string TypeId { get; }

        public bool Equals(ForgeTypeId other) => !(other is null) && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public static bool operator ==(ForgeTypeId l, ForgeTypeId r) => l is null ? r is null : l.Equals(r);
        public static bool operator !=(ForgeTypeId l, ForgeTypeId r) => !(l == r);
        public override string ToString() => TypeId;
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId Angle { get; } = new ForgeTypeId("autodesk.spec.aec:angle-2.0.0");
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("autodesk.unit.unit:feet-1.0.1");
        public static ForgeTypeId FeetFractionalInches { get; } = new ForgeTypeId("autodesk.unit.unit:feetFractionalInches-1.0.0");
        public static ForgeTypeId FractionalInches { get; } = new ForgeTypeId("autodesk.unit.unit:fractionalInches-1.0.0");
        public static ForgeTypeId Inches { get; } = new ForgeTypeId("autodesk.unit.unit:inches-1.0.1");
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");
        public static ForgeTypeId Centimeters { get; } = new ForgeTypeId("autodesk.unit.unit:centimeters-1.0.1");
        public static ForgeTypeId Decimeters { get; } = new ForgeTypeId("autodesk.unit.unit:decimeters-1.0.1");
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");
        public static ForgeTypeId Degrees { get; } = new ForgeTypeId("autodesk.unit.unit:degrees-1.0.1");
        public static ForgeTypeId DegreesMinutes { get; } = new ForgeTypeId("autodesk.unit.unit:degreesMinutes-1.0.0");
        public static ForgeTypeId Radians { get; } = new ForgeTypeId("autodesk.unit.unit:radians-1.0.1");
        public static ForgeTypeId Gradians { get; } = new ForgeTypeId("autodesk.unit.unit:gradians-1.0.1");

        /// <summary>Internal units (feet or radians) per unit.</summary>
        internal static double Factor(ForgeTypeId unit)
        {
            if (unit == Feet || unit == FeetFractionalInches) return 1.0;
            if (unit == Inches || unit == FractionalInches) return 1.0 / 12.0;
            if (unit == Millimeters) return 1.0 / 304.8;
            if (unit == Centimeters) return 1.0 / 30.48;
            if (unit == Decimeters) return 1.0 / 3.048;
            if (unit == Meters) return 1.0 / 0.3048;
            if (unit == Degrees || unit == DegreesMinutes) return Math.PI / 180.0;
            if (unit == Radians) return 1.0;
            if (unit == Gradians) return Math.PI / 200.0;
            throw new ArgumentException("Unknown unit " + unit, nameof(unit));
        }

        internal static bool IsAngle(ForgeTypeId unit) => unit == Degrees || unit == DegreesMinutes || unit == Radians || unit == Gradians;

        internal static string Symbol(ForgeTypeId unit)
        {
            if (unit == Feet) return "'";
            if (unit == Inches) return "\"";
            if (unit == Millimeters) return " mm";
            if (unit == Centimeters) return " cm";
            if (unit == Decimeters) return " dm";
            if (unit == Meters) return " m";
            if (unit == Degrees) return "°";
            if (unit == Radians) return " rad";
            if (unit == Gradians) return " grad";
            return "";
        }
    }

    public class FormatOptions
    {
        private readonly ForgeTypeId m_unit;

        public FormatOptions(ForgeTypeId unitTypeId, double accuracy)
        {
            m_unit = unitTypeId; Accuracy = accuracy;
        }

        public ForgeTypeId GetUnitTypeId() => m_unit;

        /// <summary>Rounding step in the display unit (inches for fractional-inch units).</summary>
        public double Accuracy { get; set; }
    }

    public class FormatValueOptions
    {
        public FormatValueOptions() { }
        public bool AppendUnitSymbol { get; set; }
    }

    /// <summary>Display units of a document: imperial (feet and fractional inches) or metric (millimeters); degrees for angles.</summary>
    public class Units
    {
        private readonly Dictionary<ForgeTypeId, FormatOptions> m_options = new Dictionary<ForgeTypeId, FormatOptions>();

        internal Units(DisplayUnit system)
        {
            UnitSystem = system;
            m_options[SpecTypeId.Length] = system == DisplayUnit.METRIC
                ? new FormatOptions(UnitTypeId.Millimeters, 1.0)
                : new FormatOptions(UnitTypeId.FeetFractionalInches, 1.0 / 256.0);
            m_options[SpecTypeId.Angle] = new FormatOptions(UnitTypeId.Degrees, 0.01);
        }

        internal DisplayUnit UnitSystem { get; }

        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) =>
            m_options.TryGetValue(specTypeId, out FormatOptions o) ? o : throw new ArgumentException("Unknown spec " + specTypeId, nameof(specTypeId));

        public void SetFormatOptions(ForgeTypeId specTypeId, FormatOptions options) => m_options[specTypeId] = options;
    }

    public static class UnitUtils
    {
        public static double Convert(double value, ForgeTypeId currentUnitTypeId, ForgeTypeId desiredUnitTypeId) =>
            value * UnitTypeId.Factor(currentUnitTypeId) / UnitTypeId.Factor(desiredUnitTypeId);

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * UnitTypeId.Factor(unitTypeId);
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value / UnitTypeId.Factor(unitTypeId);
    }

    public static class UnitFormatUtils
    {
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool maxAccuracy) =>
            Format(units, specTypeId, value, maxAccuracy, new FormatValueOptions());

        /// <summary>Formats a value in internal units with the units' format options for the spec.</summary>
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool maxAccuracy, FormatValueOptions formatValueOptions)
        {
            FormatOptions fo = units.GetFormatOptions(specTypeId);
            ForgeTypeId unit = fo.GetUnitTypeId();
            // Degrees always show their symbol (as the default format options of angles do); other units on request.
            bool symbol = (formatValueOptions?.AppendUnitSymbol ?? false) || unit == UnitTypeId.Degrees;
            // Formatting here always uses a period as the decimal mark and never groups digits,
            // whatever the units say; in Revit the Units object also carries decimal and
            // digit-grouping symbols that shape the formatted text.
            CultureInfo ci = CultureInfo.InvariantCulture;
            if (unit == UnitTypeId.FeetFractionalInches || unit == UnitTypeId.FractionalInches)
            {
                double step = maxAccuracy ? 1.0 / 256.0 : (fo.Accuracy > 0 ? fo.Accuracy : 1.0 / 256.0);
                double inches = Math.Round(value * 12.0 / step) * step;
                string sign = inches < 0 ? "-" : "";
                inches = Math.Abs(inches);
                if (unit == UnitTypeId.FractionalInches)
                    return sign + FractionText(inches, step) + "\"";
                int feet = (int)Math.Floor(inches / 12.0 + 1e-9);
                double rest = inches - feet * 12.0;
                if (rest < 1e-9) rest = 0;
                return sign + feet.ToString(ci) + "' - " + FractionText(rest, step) + "\"";
            }
            if (unit == UnitTypeId.DegreesMinutes)
            {
                double deg = value * 180.0 / Math.PI;
                string sign = deg < 0 ? "-" : "";
                deg = Math.Abs(deg);
                int d = (int)Math.Floor(deg);
                int m = (int)Math.Round((deg - d) * 60.0);
                if (m == 60) { d++; m = 0; }
                return sign + d.ToString(ci) + "°" + m.ToString(ci) + "'";
            }
            double shown = UnitUtils.ConvertFromInternalUnits(value, unit);
            int decimals = maxAccuracy ? 9 : Decimals(fo.Accuracy);
            if (!maxAccuracy && fo.Accuracy > 0)
                shown = Math.Round(shown / fo.Accuracy) * fo.Accuracy;
            string text = shown.ToString("F" + decimals, ci);
            if (maxAccuracy && text.Contains("."))
                text = text.TrimEnd('0').TrimEnd('.');
            return text + (symbol ? UnitTypeId.Symbol(unit) : "");
        }

        private static int Decimals(double accuracy)
        {
            if (accuracy <= 0 || accuracy >= 1) return 0;
            return Math.Min(12, (int)Math.Ceiling(-Math.Log10(accuracy) - 1e-9));
        }

        // 6.1875 with step 1/256 -> "6 3/16".
        private static string FractionText(double inches, double step)
        {
            int whole = (int)Math.Floor(inches + 1e-9);
            double frac = inches - whole;
            int den = (int)Math.Round(1.0 / step);
            int num = (int)Math.Round(frac * den);
            if (num == den) { whole++; num = 0; }
            var sb = new StringBuilder(whole.ToString(CultureInfo.InvariantCulture));
            if (num > 0)
            {
                int g = Gcd(num, den);
                sb.Append(' ').Append(num / g).Append('/').Append(den / g);
            }
            return sb.ToString();
        }

        private static int Gcd(int a, int b) => b == 0 ? a : Gcd(b, a % b);

        private static readonly Regex s_term = new Regex(
            @"\G\s*(?<num>[+-]?(\d+(\.\d*)?|\.\d+))(\s+(?<fn>\d+)\s*/\s*(?<fd>\d+)|\s*/\s*(?<d>\d+))?\s*(?<unit>mm|cm|dm|m|ft|in|'|""|°|deg|rad|grad)?\s*-?",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>Parses text in the units' display unit; explicit unit symbols (' " mm cm dm m ft in ° rad grad) override it.</summary>
        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(stringToParse))
                return false;
            ForgeTypeId unit;
            try { unit = units.GetFormatOptions(specTypeId).GetUnitTypeId(); }
            catch (ArgumentException) { return false; }
            string s = stringToParse.Trim();
            int pos = 0;
            int terms = 0;
            double total = 0;
            bool negative = false;
            while (pos < s.Length)
            {
                Match m = s_term.Match(s, pos);
                if (!m.Success || m.Length == 0)
                    return false;
                pos += m.Length;
                double n = double.Parse(m.Groups["num"].Value, CultureInfo.InvariantCulture);
                if (terms == 0 && n < 0) { negative = true; n = -n; }
                else if (terms == 0 && m.Groups["num"].Value.StartsWith("-")) negative = true;
                if (m.Groups["fn"].Success)
                    n += double.Parse(m.Groups["fn"].Value, CultureInfo.InvariantCulture) / double.Parse(m.Groups["fd"].Value, CultureInfo.InvariantCulture);
                else if (m.Groups["d"].Success)
                    n /= double.Parse(m.Groups["d"].Value, CultureInfo.InvariantCulture);
                string u = m.Groups["unit"].Success ? m.Groups["unit"].Value.ToLowerInvariant() : "";
                ForgeTypeId termUnit;
                switch (u)
                {
                    case "mm": termUnit = UnitTypeId.Millimeters; break;
                    case "cm": termUnit = UnitTypeId.Centimeters; break;
                    case "dm": termUnit = UnitTypeId.Decimeters; break;
                    case "m": termUnit = UnitTypeId.Meters; break;
                    case "ft": termUnit = UnitTypeId.Feet; break;
                    case "'": termUnit = UnitTypeId.IsAngle(unit) ? null : UnitTypeId.Feet; break;
                    case "in": case "\"": termUnit = UnitTypeId.Inches; break;
                    case "°": case "deg": termUnit = UnitTypeId.Degrees; break;
                    case "rad": termUnit = UnitTypeId.Radians; break;
                    case "grad": termUnit = UnitTypeId.Gradians; break;
                    default:
                        // A bare second term of a feet-and-inches value is inches.
                        termUnit = unit == UnitTypeId.FeetFractionalInches && terms > 0 ? UnitTypeId.Inches
                            : unit == UnitTypeId.DegreesMinutes && terms > 0 ? null : unit;
                        break;
                }
                if (UnitTypeId.IsAngle(unit) != (termUnit == null || UnitTypeId.IsAngle(termUnit)))
                    return false;
                total += termUnit == null ? n / 60.0 * Math.PI / 180.0 : n * UnitTypeId.Factor(termUnit);
                terms++;
            }
            if (terms == 0)
                return false;
            value = negative ? -Math.Abs(total) : total;
            return true;
        }
    }
}
