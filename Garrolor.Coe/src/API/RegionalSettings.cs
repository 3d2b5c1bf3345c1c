using System.Globalization;

namespace Garrolor.Coe.API
{
    /// <summary>
    /// Number format of the machine's current culture.
    /// </summary>
    public static class RegionalSettings
    {
        public static string DecimalSeparator()
        {
            return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }
    }
}
