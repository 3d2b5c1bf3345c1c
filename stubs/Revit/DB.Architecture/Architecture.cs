// Stand-in of the host's API (Autodesk.Revit.DB.Architecture): rooms and stairs. The add-in only
// tells them apart from other elements; the stand-in creates none of its own.
namespace Autodesk.Revit.DB.Architecture
{
    public class Room : Element
    {
        internal Room()
        {
        }
    }

    public class Stairs : Element
    {
        internal Stairs()
        {
        }
    }
}
