/*
 * Swaps compiled resource strings for entries from a satellite assembly. The static constructor
 * looks for CloudWorx.resources.dll next to the executing assembly and reads every string entry
 * from its embedded .resources streams into a name-to-value map. Only if that map is non-empty
 * does it build a reverse value-to-name map from the "en" resource set. GetString looks up the
 * name of a given default-culture value, then returns the satellite's value for that name. Any
 * miss, or an empty satellite map, returns the input unchanged.
 */
using CloudWorx.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace CloudWorx.UI
{
    internal static class ResManager
    {
        private const string resDllName = "CloudWorx.resources.dll";
        private const string resourcesString = ".resources";
        private const string defaultLanguageString = "en";

        /// <summary>
        /// Filled from the satellite assembly, keyed by resource name.
        /// </summary>
        private static IDictionary<string, string> otherLanguageNameToValueMap;
        /// <summary>
        /// Keyed by the string value, so two names with the same text collapse to the last one
        /// enumerated.
        /// </summary>
        private static IDictionary<string, string> currentLanguageValueToNameMap;
        private static CultureInfo defaultCultureInfo;

        /// <summary>
        /// Example: if value V has name N in the "en" set and the satellite holds N, the satellite
        /// text is returned; otherwise V itself is returned.
        /// </summary>
        internal static string GetString(string resourceValue)
        {
            string resName;
            string otherLanguageResValue;
            if (otherLanguageNameToValueMap.Count != 0 &&
                GetResourceName(resourceValue, out resName) &&
                GetOtherLanguageResourceValue(resName, out otherLanguageResValue))
            {
                return otherLanguageResValue;
            }
            return resourceValue;
        }

        private static void ExtractStringResourcesFromCurrentLanguage()
        {
            // The flags create the set if needed and fall back to parent cultures.
            var defaultResSet = Resources.ResourceManager.GetResourceSet(defaultCultureInfo, true, true);

            var dicEnum = defaultResSet.GetEnumerator();
            while (dicEnum.MoveNext())
            {
                var resName = dicEnum.Key as String;
                if (resName == null) continue;

                var resValue = dicEnum.Value as String;
                if(resValue == null) continue;

                currentLanguageValueToNameMap[resValue] = resName;
            }
        }

        private static bool ExtractStringResourcesFromOtherLanguage()
        {
            // The path is only used for the existence check; the load below is by assembly name.
            var dllName = Path.Combine(Path.GetDirectoryName((Assembly.GetExecutingAssembly().Location)), resDllName);

            if (File.Exists(dllName))
            {
                var enResources = Assembly.Load(Path.GetFileNameWithoutExtension(dllName));

                var enResourceNames = enResources.GetManifestResourceNames()
                                                .Where(n => n.EndsWith(resourcesString));

                foreach (var resName in enResourceNames)
                {
                    using (var stream = enResources.GetManifestResourceStream(resName))
                    {
                        if (stream == null) continue;

                        using (var reader = new ResourceReader(stream))
                        {
                            var resEnum = reader.GetEnumerator();
                            while (resEnum.MoveNext())
                            {
                                try
                                {
                                    var key = resEnum.Key as String;
                                    if (key == null) continue;

                                    var value = resEnum.Value as String;
                                    if (value == null) continue;

                                    // Add throws on a key repeated across streams; the empty catch
                                    // skips it, so the first occurrence is kept.
                                    otherLanguageNameToValueMap.Add(key, value);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            // Returning true here is what triggers the reverse map; without it GetString always
            // falls through.
            return otherLanguageNameToValueMap.Count != 0;
        }

        private static bool GetResourceName(string resValue, out string resName)
        {
            return currentLanguageValueToNameMap.TryGetValue(resValue, out resName);
        }

        private static bool GetOtherLanguageResourceValue(string resName, out string resValue)
        {
            return otherLanguageNameToValueMap.TryGetValue(resName, out resValue);
        }

        /// <summary>
        /// A failure is only logged. The maps still exist, so GetString keeps working and returns
        /// its inputs, even if the satellite map was partly filled.
        /// </summary>
        static ResManager()
        {
            otherLanguageNameToValueMap = new Dictionary<string, string>();
            currentLanguageValueToNameMap = new Dictionary<string, string>();
            defaultCultureInfo = new CultureInfo(defaultLanguageString);

            try
            {
                if (ExtractStringResourcesFromOtherLanguage())
                {
                    ExtractStringResourcesFromCurrentLanguage();
                }
            }
            catch (Exception ex)
            {
                CrLog.Write(ex);
            }
        }
    }
}
