/*
 * Converts steel section type names to integer codes 0 to 4 and back, so one code can stand for a
 * section whatever its name. Names are looked up in localized resource strings first and in fixed
 * English aliases second, and codes are turned back into localized names. Both directions fall
 * back to the rectangular tube, code 3, when the input is not recognised.
 */
using CloudWorx.UI;

namespace CloudWorx.UIDialog
{
    public static class CatalogUtility
    {
        /// <summary>
        /// The localized names are tried first, ignoring case, in the order wide flange, tee,
        /// channel, rectangular tube, angle, and the first match wins. Fixed English names and
        /// one-letter codes are tried after that.
        /// </summary>
        public static int SecTypeFromName(string secTypeName)
        {
            if (string.Compare(secTypeName, ResManager.GetString(Properties.Resources.SecTypeWideFlange), true) == 0)
            {
                return 0;
            }

            if (string.Compare(secTypeName, ResManager.GetString(Properties.Resources.SecTypeTee), true) == 0)
            {
                return 1;
            }

            if (string.Compare(secTypeName, ResManager.GetString(Properties.Resources.SecTypeChannel), true) == 0)
            {
                return 2;
            }

            if (string.Compare(secTypeName, ResManager.GetString(Properties.Resources.SecTypeRectangularTube), true) == 0)
            {
                return 3;
            }

            if (string.Compare(secTypeName, ResManager.GetString(Properties.Resources.SecTypeAngle), true) == 0)
            {
                return 4;
            }

            // Bar and rectangle names have no code of their own, so they share code 3 with the
            // rectangular tube.
            if (string.Compare(secTypeName, "SteelBar", true) == 0 || string.Compare(secTypeName, "Rectangle", true) == 0 || string.Compare(secTypeName, "Bar", true) == 0 || string.Compare(secTypeName, "B") == 0)
            {
                return 3;
            }

            if (string.Compare(secTypeName, "SteelWideFlange", true) == 0 || string.Compare(secTypeName, "Wide Flange", true) == 0 || string.Compare(secTypeName, "I-beam", true) == 0 || string.Compare(secTypeName, "I") == 0)
            {
                return 0;
            }

            if (string.Compare(secTypeName, "SteelTee", true) == 0 || string.Compare(secTypeName, "Tee", true) == 0 || string.Compare(secTypeName, "T") == 0)
            {
                return 1;
            }

            if (string.Compare(secTypeName, "SteelChannel", true) == 0 || string.Compare(secTypeName, "Channel", true) == 0 || string.Compare(secTypeName, "C") == 0)
            {
                return 2;
            }

            if (string.Compare(secTypeName, "SteelRectangularTube", true) == 0 || string.Compare(secTypeName, "Rectangular Tube", true) == 0 || string.Compare(secTypeName, "Tube", true) == 0 || string.Compare(secTypeName, "O") == 0)
            {
                return 3;
            }

            // The one-letter codes are compared with case, unlike the words. "L" returns 4, but
            // "l" matches nothing and ends at the fallback 3.
            if (string.Compare(secTypeName, "SteelAngle", true) == 0 || string.Compare(secTypeName, "Angle", true) == 0 || string.Compare(secTypeName, "L") == 0)
            {
                return 4;
            }

            // Unknown names fall back to the rectangular tube, the same as SecTypeNameOf does for
            // an unknown code.
            return 3;
        }

        /// <summary>
        /// Does the reverse of SecTypeFromName and returns the localized name for codes 0 to 4. Any
        /// other code gets the rectangular tube name.
        /// </summary>
        public static string SecTypeNameOf(int secType)
        {
            switch (secType)
            {
                case 0: return ResManager.GetString(Properties.Resources.SecTypeWideFlange);
                case 1: return ResManager.GetString(Properties.Resources.SecTypeTee);
                case 2: return ResManager.GetString(Properties.Resources.SecTypeChannel);
                case 3: return ResManager.GetString(Properties.Resources.SecTypeRectangularTube);
                case 4: return ResManager.GetString(Properties.Resources.SecTypeAngle);
                default: return ResManager.GetString(Properties.Resources.SecTypeRectangularTube);
            }
        }
    }
}
