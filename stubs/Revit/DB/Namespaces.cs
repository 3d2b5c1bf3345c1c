// Stand-in of the host's API: namespaces the add-in imports without using any of their types.
// A namespace exists only through a type, so each holds one placeholder.
namespace Autodesk.Revit.DB.Visual
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    internal static class NamespacePlaceholder
    {
    }
}
