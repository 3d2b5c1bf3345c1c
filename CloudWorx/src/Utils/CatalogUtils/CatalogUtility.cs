/*
 * Thin wrappers over the CwApi catalog calls. They list the standards for category 0, set a
 * non-empty standard for it, and reset with -1 and an empty string.
 */
using System;
using SelviZa.CloudWorx;

namespace CloudWorx.Utils.CatalogUtils
{
    internal static class CatalogUtility
    {
        internal static String[] GetPipeStandards()
        {
            return GetStandards(0);
        }

        internal static void SetPipeStandart(string standart)
        {
            // A null or empty name is ignored, so no call is made.
            if (!string.IsNullOrEmpty(standart))
            {
                CwApi.CatalogSetStandard(0, standart);
            }
        }

        internal static void ResetStandart()
        {
            CwApi.CatalogSetStandard(-1, String.Empty);
        }

        private static String[] GetStandards(int catType)
        {
            string[] standars;
            // Any nonzero result returns an empty array instead of the out value.
            if (0 == CwApi.CatalogGetStandards(catType, out standars))
            {
                return standars;
            }
            return new string[] {};
        }
    }
}
