/*
 * Converts lengths and angles between stored values and the text shown to the user, using the unit
 * format options of a Revit document. Each constructor runs ProcessLUnits and ProcessAUnits first.
 * These set the scale factors, suffixes and decimal counts that ToString, FromString,
 * AngleToString and AngleFromString later read. The parameterless constructor then replaces the
 * length display scale and suffix with the scale returned by CwApi.GetDisplayScale(). GetLunitCode
 * maps a units-per-meter factor to a UNIT_ code, and GetMeter2Mu turns that code into a suffix
 * taken from the resource strings.
 */
using System;
using Autodesk.Revit.DB;
using SelviZa.CloudWorx;

namespace CloudWorx;
/// <summary>
/// Settings are read once, in the constructor, so an instance does not follow later changes to the
/// document's units.
/// </summary>
public class CwCurrentUnit
{
    /// <summary>
    /// Codes returned by GetLunitCode and turned into resource strings by GetMeter2Mu.
    /// </summary>
    public const int UNIT_M = 1;
    public const int UNIT_MM = 2;
    public const int UNIT_CM = 3;
    public const int UNIT_IN = 4;
    public const int UNIT_FT = 5;
    public const int UNIT_YD = 6;
    public const int UNIT_INUS = 7;
    public const int UNIT_FTUS = 8;
    public const int UNIT_YDUS = 9;

    public const int UNIT_KM = 11;
    public const int UNIT_MI = 12;
    public const int UNIT_MIUS = 13;
    /// <summary>
    /// Fallback code for any factor that matches none of the other codes.
    /// </summary>
    public const int UNIT_USER = 10;

    /// <summary>
    /// When true, ToString and AngleToString append a space and the suffix; the parameterless
    /// constructor always sets it to true.
    /// </summary>
    private readonly bool UseSuffix;

    private readonly Document _Document;

    private bool _IsMetric = false;

    /// <summary>
    /// Decimal places for lengths. It starts at 0 and only grows: first in ProcessLUnits, then in
    /// the loop of the parameterless constructor.
    /// </summary>
    private int _Decimals = 0;
    private string _Suffix;

    private int _ADecimals = 0;
    private string _ASuffix;

    /// <summary>
    /// _Scale multiplies a stored length to give display units, while _DispScale keeps the factor
    /// from before the division by CwApi.GetLengthScale().
    /// </summary>
    private double _Scale = 1.0;
    private double _DispScale = 1.0;

    /// <summary>
    /// Multiplies a stored angle to give the displayed angle.
    /// </summary>
    private double _AScale = 1.0;

    public double DisplayScale
    {
        get
        {
            return _DispScale;
        }
    }

    /// <summary>
    /// Multiplies by the same factor that both constructors divide _Scale by, so FromMeter(v) *
    /// _Scale equals v * DisplayScale.
    /// </summary>
    public static double FromMeter(double value)
    {
        return value * CwApi.GetLengthScale();
    }

    /// <summary>
    /// Scales the bounds by DisplayScale and prints them with up to six significant digits and no
    /// suffix, to match the comparison in InValidRange.
    /// </summary>
    public string ValidRangeString(double vmin, double vmax)
    {
        string str = string.Format("Valid range is [{0:g6} - {1:g6}]", vmin * DisplayScale, vmax * DisplayScale);
        return str;
    }

    /// <summary>
    /// v is converted with _Scale and the bounds with DisplayScale, so v is a stored value while
    /// vmin and vmax are in the units FromMeter takes; both ends are inclusive. Example: in
    /// millimetres, with L = CwApi.GetLengthScale(), v = 0.5 * L and the range [0, 1] compare 500
    /// against [0, 1000], which gives true.
    /// </summary>
    public bool InValidRange(double v, double vmin, double vmax)
    {
        double v1 = v * _Scale;
        bool result = v1 >= vmin * DisplayScale && v1 <= vmax * DisplayScale;
        return result;
    }

    public int Decimals
    {
        get
        {
            return _Decimals;
        }
    }

    /// <summary>
    /// Tests the factor against each known units-per-meter value in turn and returns the first
    /// match. Tolerances are tight enough to keep near pairs apart: 39.37007874 for inches and
    /// 39.37 for US inches differ by about 7.9e-5, while the tolerance is 1e-5.
    /// </summary>
    public static int GetLunitCode(double meter2mu)
    {
        if (EqualWithinTolerance(meter2mu, 1.0))
        {
            return UNIT_M;
        }
        if (EqualWithinTolerance(meter2mu, 1000.0, 1e-3))
        {
            return UNIT_MM;
        }
        if (EqualWithinTolerance(meter2mu, 100.0, 1e-4))
        {
            return UNIT_CM;
        }
        if (EqualWithinTolerance(meter2mu, 39.37007874015748, 1e-5))
        {
            return UNIT_IN;
        }
        if (EqualWithinTolerance(meter2mu, 3.2808398950131235, 1e-6))
        {
            return UNIT_FT;
        }
        if (EqualWithinTolerance(meter2mu, 1.0936132983377078, 1e-6))
        {
            return UNIT_YD;
        }
        if (EqualWithinTolerance(meter2mu, 39.37, 1e-5))
        {
            return UNIT_INUS;
        }
        if (EqualWithinTolerance(meter2mu, 3.2808333333333333, 1e-6))
        {
            return UNIT_FTUS;
        }
        if (EqualWithinTolerance(meter2mu, 1.093611111111111, 1e-6))
        {
            return UNIT_YDUS;
        }
        // The small factors use a tolerance of 1e-9; the miles and US miles values differ by about
        // 1.24e-9, only just above it.
        if (EqualWithinTolerance(meter2mu, 0.001, 1e-9))
        {
            return UNIT_KM;
        }
        if (EqualWithinTolerance(meter2mu, 0.000621371192237334, 1e-9))
        {
            return UNIT_MI;
        }
        if (EqualWithinTolerance(meter2mu, 0.0006213699494949494, 1e-9))
        {
            return UNIT_MIUS;
        }

        // Any other factor, including zero or a negative one, gives UNIT_USER.
        return UNIT_USER;
    }
    /// <summary>
    /// The comparison is strictly less-than, so a difference exactly equal to the tolerance does
    /// not match.
    /// </summary>
    private static bool EqualWithinTolerance(double v1, double v2)
    {
        return Math.Abs(v1 - v2) < 1e-6;
    }
    private static bool EqualWithinTolerance(double v1, double v2, double tol)
    {
        return Math.Abs(v1 - v2) < tol;
    }
    /// <summary>
    /// Returns a string, not a factor: the text before the first comma on the first line of the
    /// resource string for the code. Codes without a case use IDS.UnitsUSER.
    /// </summary>
    private static string GetMeter2Mu(int masterUnit)
    {
        int strid;
        switch (masterUnit)
        {
            case UNIT_M:
                strid = IDS.UnitsM;
                break;
            case UNIT_MM:
                strid = IDS.UnitsMM;
                break;
            case UNIT_CM:
                strid = IDS.UnitsCM;
                break;
            case UNIT_IN:
                strid = IDS.UnitsIN;
                break;
            case UNIT_FT:
                strid = IDS.UnitsFT;
                break;
            case UNIT_YD:
                strid = IDS.UnitsYD;
                break;
            case UNIT_INUS:
                strid = IDS.UnitsINUS;
                break;
            case UNIT_FTUS:
                strid = IDS.UnitsFTUS;
                break;
            case UNIT_YDUS:
                strid = IDS.UnitsYDUS;
                break;
            case UNIT_KM:
                strid = IDS.UnitsKM;
                break;
            case UNIT_MI:
                strid = IDS.UnitsMI;
                break;
            case UNIT_MIUS:
                strid = IDS.UnitsMIUS;
                break;
            default:
                strid = IDS.UnitsUSER;
                break;
        }
        return (CwUtil.RscGetString(strid).Split('\n'))[0].Split(',')[0];
    }
    /// <summary>
    /// Reads the document from CloudWorxProj._uidoc, so that field must be set first;
    /// CwExternalCommand.Execute sets it before running a command's body.
    /// </summary>
    public CwCurrentUnit()
    {
        _Document = CloudWorxProj._uidoc.Document;
        UseSuffix = true;

        ProcessLUnits();
        ProcessAUnits();

        // prev keeps the units per meter that ProcessLUnits found for Revit's length unit, before
        // the CloudWorx display scale replaces it.
        var prev = _DispScale;
        _DispScale = CwApi.GetDisplayScale();
        // cw display scale is expressed meters / display unit
        // return unit suffix for display unit
        _Suffix = GetMeter2Mu(GetLunitCode(_DispScale));

        // Recomputed in the same way as in ProcessLUnits, so ToString now uses the CloudWorx
        // display unit and not Revit's.
        _Scale = _DispScale / CwApi.GetLengthScale();

        // Adds one decimal for each factor of ten by which Revit's unit is finer, so the same
        // rounding step stays visible. Example: millimetres (prev 1000) with a display scale of 1
        // loop through 1000, 100 and 10, adding 3 decimals; if prev is not above the new scale,
        // none are added.
        for (; prev > _DispScale; prev /= 10.0)
        {
            _Decimals += 1;
        }
    }
    /// <summary>
    /// Uses only the document's own unit settings; passing false for useSuffix makes ToString and
    /// AngleToString return just the number.
    /// </summary>
    public CwCurrentUnit(Document document, bool useSuffix = true)
    {
        UseSuffix = useSuffix;
        _Document = document;

        ProcessLUnits();
        ProcessAUnits();
    }

    private void ProcessLUnits()
    {
        _IsMetric = _Document.DisplayUnitSystem == DisplayUnit.METRIC;

        var fmOptions = Util.GetLengthFormatOptions(_Document);
        // Counts the multiplications by ten needed to bring the rounding step to 1 or more: a step
        // of 0.01 gives 2 decimals, and a step of 1 or more gives 0.
        for (double rounding = RevitVerUtil.GetRounding(fmOptions); rounding < 1; rounding *= 10)
        {
            _Decimals += 1;
        }

        var ut = fmOptions.GetUnitTypeId();

        if (ut == UnitTypeId.Meters)
        {
            _Scale = 1.0;
            _Suffix = "m";
        }
        else if (ut == UnitTypeId.Centimeters)
        {
            _Scale = 100.0;
            _Suffix = "cm";
        }
        else if (ut == UnitTypeId.Millimeters)
        {
            _Scale = 1000.0;
            _Suffix = "mm";
        }
        else if (ut == UnitTypeId.Feet || ut == UnitTypeId.FeetFractionalInches)
        {
            // set use US Feet and Inches follow Revit settings
            var isUsFeet = CloudWorxProj.UseUSSurveyFeet(false);
            // A return value of 1 selects the survey-foot factor 3.2808333, the same value
            // GetLunitCode matches as UNIT_FTUS; any other value uses the international foot.
            if (isUsFeet == 1)// Revit Global Option yes
            {
                _Scale = 3.2808333333333333;
                _Suffix = "'";
            }
            else
            {
                _Scale = 3.2808398950131235;
                _Suffix = "'";
            }
        }
        else if (ut == UnitTypeId.Inches || ut == UnitTypeId.FractionalInches)
        {
            var isUsFeet = CloudWorxProj.UseUSSurveyFeet(false);
            // Same choice as for feet, between the inch factors 39.37 and 39.3700787.
            if (isUsFeet == 1)// Revit Global Option yes
            {
                _Scale = 39.37;
                _Suffix = "\"";
            }
            else
            {
                _Scale = 39.37007874015748;
                _Suffix = "\"";
            }
        }
        else
        {
            // Any other unit type gets a factor of 1 per meter and an empty suffix.
            _Scale = 1.0;
            _Suffix = "";
        }

        // _DispScale keeps units per meter, and _Scale then divides out CwApi.GetLengthScale().
        // Example: millimetres give _DispScale = 1000 and _Scale = 1000 / GetLengthScale().
        _DispScale = _Scale;
        _Scale /= CwApi.GetLengthScale();
    }

    /// <summary>
    /// Degrees give a factor of 1, so stored angles are read as degrees; radians multiply them by
    /// pi/180 and gradians by 10/9.
    /// </summary>
    private void ProcessAUnits()
    {
        var s = _Document.GetUnits().GetFormatOptions(SpecTypeId.Angle);
        // Decimal places for angles are counted the same way as for lengths but kept separately,
        // in _ADecimals.
        for (double rounding = RevitVerUtil.GetRounding(s); rounding < 1; rounding *= 10)
        {
            _ADecimals++;
        }

        var ut = s.GetUnitTypeId();

        // Degrees-and-minutes are still shown as decimal degrees, with the suffix "deg".
        if (ut == UnitTypeId.Degrees || ut == UnitTypeId.DegreesMinutes)
        {
            _AScale = 1.0;
            _ASuffix = "deg";
        }
        else if (ut == UnitTypeId.Radians)
        {
            _AScale = 0.017453292519943295;
            _ASuffix = "rad";
        }
        else if (ut == UnitTypeId.Gradians)
        {
            _AScale = 1.1111111111111112;
            _ASuffix = "grad";
        }
        else
        {
            _AScale = 1.0;
            _ASuffix = "";
        }
    }

    /// <summary>
    /// Returns the factor from a typed suffix to feet, matched case-insensitively: "m" gives
    /// 3.28084, "cm" and "mm" a hundredth and a thousandth of that, "ft" or "'" gives 1, and "in"
    /// or a double quote gives 1/12. When survey feet are on, feet and inches use slightly
    /// different factors. Any other suffix falls back to 1 / _Scale, which matches the result when
    /// no suffix is given.
    /// </summary>
    private double ScaleOfUnit(string unit)
    {
        if (string.Compare(unit, "m", true) == 0)
        {
            return 3.2808398950131235;
        }
        if (string.Compare(unit, "cm", true) == 0)
        {
            return 0.03280839895013123;
        }
        if (string.Compare(unit, "mm", true) == 0)
        {
            return 0.0032808398950131233;
        }
        if (string.Compare(unit, "'", true) == 0 || string.Compare(unit, "ft", true) == 0)
        {
            if (CloudWorxProj.UseUSSurveyFeet(false) == 1)
            {
                return 0.9999979999999999;
            }
            return 1;
        }
        if (string.Compare(unit, "\"", true) == 0 || string.Compare(unit, "in", true) == 0)
        {
            if (CloudWorxProj.UseUSSurveyFeet(false) == 1)
            {
                return 0.08333316666666667;
            }
            return 0.08333333333333333;
        }
        return 1 / _Scale;
    }

    /// <summary>
    /// Returns the factor from a typed angle suffix to degrees, matched case-insensitively: "rad"
    /// gives 57.2958, and "grad" or "gon" give 0.9. An unknown suffix gives 1, whereas ScaleOfUnit
    /// falls back to 1 / _Scale.
    /// </summary>
    private double AngleScaleOfUnit(string unit)
    {
        if (string.Compare(unit, "deg", true) == 0)
        {
            return 1.0;
        }
        if (string.Compare(unit, "rad", true) == 0)
        {
            return 57.29577951308232;
        }
        if (string.Compare(unit, "grad", true) == 0)
        {
            return 0.9;
        }
        if (string.Compare(unit, "gon", true) == 0)
        {
            return 0.9;
        }
        return 1.0;
    }

    /// <summary>
    /// Multiplies by _Scale and prints with _Decimals fixed decimals in the current culture.
    /// Example: in millimetres with 2 decimals, the stored value 0.1234 * GetLengthScale() gives
    /// "123.40 mm".
    /// </summary>
    public string ToString(double value)
    {
        string format = "{0:f" + _Decimals.ToString() + "}";

        if (UseSuffix)
        {
            return string.Format(format, value * _Scale) + " " + _Suffix;
        }
        else
        {
            return string.Format(format, value * _Scale);
        }
    }

    /// <summary>
    /// Prints the raw values with up to six significant digits each, with no scaling and no suffix.
    /// </summary>
    public string ToString(double x, double y, double z)
    {
        return string.Format("{0:G6},{1:G6},{2:G6}", x, y, z);
    }

    /// <summary>
    /// The number is the leading run of characters from '+' to '9' (signs, comma, point, slash and
    /// digits), and the suffix is what remains after any spaces. Example: " 12.5 mm" splits into
    /// "12.5" and "mm", giving 12.5 * 0.0032808. A bare number is read in display units and divided
    /// by _Scale.
    /// </summary>
    public double FromString(string value)
    {
        string ls = value.TrimStart(' ');
        int i = 0;
        int ilen = ls.Length;
        for (; i < ilen; i++)
        {
            if (ls[i] < '+' || ls[i] > '9')
            {
                break;
            }
        }

        string sv = ls.Substring(0, i);
        for (; i < ilen && ls[i] == ' '; i++)
        {
            continue;
        }

        string unit = ls.Substring(i);

        // double.Parse uses the current culture and throws FormatException when the numeric part
        // is empty, as for "mm". An exponent such as "1e3" stops at 'e', leaving "e3" as the
        // suffix, and trailing spaces stay in the suffix, so "5 mm " does not match "mm".
        double dv = double.Parse(sv);

        if (unit != null && unit.Length > 0)
        {
            dv *= ScaleOfUnit(unit);
        }
        else
        {
            dv /= _Scale;
        }

        return dv;
    }

    /// <summary>
    /// Works like ToString but uses _AScale, _ADecimals and the angle suffix.
    /// </summary>
    public string AngleToString(double value)
    {
        string format = "{0:f" + _ADecimals.ToString() + "}";

        if (UseSuffix)
        {
            return string.Format(format, value * _AScale) + " " + _ASuffix;
        }
        else
        {
            return string.Format(format, value * _AScale);
        }
    }

    /// <summary>
    /// Parses like FromString, except that suffixes convert to degrees through AngleScaleOfUnit and
    /// a bare number is divided by _AScale. Example: "1 rad" gives 57.2958.
    /// </summary>
    public double AngleFromString(string value)
    {
        // As in FromString, spaces between the number and the suffix are skipped, so "10 rad"
        // gives the unit "rad".
        string ls = value.TrimStart();
        int i = 0, ilen = ls.Length;
        for (; i < ilen; i++)
        {
            if (ls[i] < '+' || ls[i] > '9')
            {
                break;
            }
        }

        string sv = ls.Substring(0, i);
        for (; i < ilen && ls[i] == ' '; i++)
        {
            continue;
        }
        string unit = ls.Substring(i);
        double dv = double.Parse(sv);

        if (unit != null && unit.Length > 0)
        {
            dv *= AngleScaleOfUnit(unit);
        }
        else
        {
            dv /= _AScale;
        }

        return dv;
    }
}
