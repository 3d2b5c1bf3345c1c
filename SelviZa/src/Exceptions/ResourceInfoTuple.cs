using System.Reflection;

namespace SelviZa.Exceptions
{
    /// <summary>
    /// Names one string resource: the assembly that holds it, the short base name of its table
    /// (e.g. "StringTable") and the resource id.
    /// </summary>
    public class ResourceInfoTuple
    {
        private readonly Assembly _Assembly;
        private readonly string _BaseName;
        private readonly string _ResourceId;

        public ResourceInfoTuple(Assembly assembly, string baseName, string resourceId)
        {
            _Assembly = assembly;
            _BaseName = baseName;
            _ResourceId = resourceId;
        }

        public Assembly Assembly { get { return _Assembly; } }

        public string BaseName { get { return _BaseName; } }

        public string ResourceId { get { return _ResourceId; } }
    }
}
