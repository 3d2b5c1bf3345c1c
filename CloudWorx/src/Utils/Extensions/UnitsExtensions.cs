/*
 * Converts lengths in meters, millimeters or inches to feet, Revit's internal length unit, through
 * UnitUtils.
 */
using Autodesk.Revit.DB;

namespace CloudWorx.Utils.Extensions
{
    internal static class UnitsExtensions
    {
        internal static double ConvertMetersToFeets(this double valueInMeters)
        {
            return UnitUtils.Convert(valueInMeters, UnitTypeId.Meters, UnitTypeId.Feet);
        }

        internal static double ConvertMillimetersToFeets(this double valueInMillimeters)
        {
            // For example, 304.8 millimeters converts to 1 foot.
            return UnitUtils.Convert(valueInMillimeters, UnitTypeId.Millimeters, UnitTypeId.Feet);
        }

        internal static double ConvertInchesToFeets(this double valueIninches)
        {
            return UnitUtils.Convert(valueIninches, UnitTypeId.Inches, UnitTypeId.Feet);
        }
    }
}
