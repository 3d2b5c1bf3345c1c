// Stand-in of the host's API (Autodesk.Revit.DB.Events): the arguments of the events raised
// before and after a document prints.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentPrintingEventArgs : EventArgs
    {
        internal DocumentPrintingEventArgs() { }
    }

    public class DocumentPrintedEventArgs : EventArgs
    {
        internal DocumentPrintedEventArgs() { }
    }
}
