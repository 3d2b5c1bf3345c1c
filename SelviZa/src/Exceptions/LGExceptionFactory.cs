using System;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace SelviZa.Exceptions
{
    /// <summary>
    /// Builds exceptions whose message comes from a string resource.
    /// </summary>
    public static class LGExceptionFactory<T> where T : Exception
    {
        public static T ConstructFromResource(ResourceInfoTuple resource)
        {
            return ConstructFromResource(resource, new object[0]);
        }

        /// <summary>
        /// Formats the resource text with args and passes it to T's message constructor.
        /// </summary>
        public static T ConstructFromResource(ResourceInfoTuple resource, object[] args)
        {
            string text = LookUp(resource);
            string message = (args == null || args.Length == 0) ? text : string.Format(CultureInfo.CurrentCulture, text, args);
            return (T)Activator.CreateInstance(typeof(T), message);
        }

        /// <summary>
        /// The table is the manifest resource "(namespace.)BaseName.resources" of the tuple's
        /// assembly.
        /// </summary>
        private static string LookUp(ResourceInfoTuple resource)
        {
            string suffix = resource.BaseName + ".resources";
            string manifestName = resource.Assembly.GetManifestResourceNames()
                .FirstOrDefault(name => name == suffix || name.EndsWith("." + suffix, StringComparison.Ordinal));
            if (manifestName == null)
                throw new MissingManifestResourceException(suffix);

            ResourceManager manager = new ResourceManager(manifestName.Substring(0, manifestName.Length - ".resources".Length), resource.Assembly);
            return manager.GetString(resource.ResourceId, CultureInfo.CurrentUICulture) ?? resource.ResourceId;
        }
    }
}
